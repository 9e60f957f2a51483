// Replacement for Spire.Doc written for this project on DocumentFormat.OpenXml (not the vendor's library):
// the interface namespace, imported by the project but not used for any member.
namespace Spire.Doc.Interface
{
    public interface IDocumentObject { }
}
