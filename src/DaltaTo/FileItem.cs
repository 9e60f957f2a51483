/*
 * Holds one row of the file list as a bindable object: each property setter stores its value and
 * raises PropertyChanged with that property's name, so a bound view refreshes the matching cell.
 * FileTypeDisplay has no field of its own and is computed from the stored file type, which is why
 * the FileType setter announces both names.
 */
using System;
using System.ComponentModel;
using FileProcessing = MyTool.MergeText.FileProcessing;

namespace DaltaTo
{
    /// <summary>
    /// 文件项类，用于表示文件管理界面中的文件项
    /// </summary>
    public class FileItem : INotifyPropertyChanged
    {
        private int _index;
        private string _fileName;
        private string _filePath;
        private string _profileName;
        private FileProcessing.FileType _fileType;

        /// <summary>
        /// 序号（1-3）
        /// </summary>
        public int Index
        {
            get => _index;
            set
            {
                // The value is stored and announced with no equality check, so assigning the same
                // number again still raises PropertyChanged; the 1-3 range in the summary is not
                // enforced here.
                _index = value;
                OnPropertyChanged(nameof(Index));
            }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }

        /// <summary>
        /// 剖面名
        /// </summary>
        public string ProfileName
        {
            get => _profileName;
            set
            {
                _profileName = value;
                OnPropertyChanged(nameof(ProfileName));
            }
        }

        /// <summary>
        /// 文件种类
        /// </summary>
        public FileProcessing.FileType FileType
        {
            get => _fileType;
            set
            {
                _fileType = value;
                OnPropertyChanged(nameof(FileType));
                // FileTypeDisplay is derived from _fileType, so it has to be announced here as
                // well or a bound label would keep the old text.
                OnPropertyChanged(nameof(FileTypeDisplay));
            }
        }

        /// <summary>
        /// 文件种类显示文本
        /// </summary>
        public string FileTypeDisplay
        {
            get
            {
                // Only the two known kinds get a label; any other enum value, including a cast
                // from an undefined integer, falls through to the unknown text.
                switch (_fileType)
                {
                    case FileProcessing.FileType.Qimingxing:
                        return "启明星";
                    case FileProcessing.FileType.Milevel:
                        return "理正";
                    default:
                        return "未知";
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
