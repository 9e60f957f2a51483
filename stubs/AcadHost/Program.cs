// Host example, a stand-in for AutoCAD's part: it loads MyTool.dll and runs one of its commands, found by its
// [CommandMethod] name, on the AutoCAD stand-in's active document. Nothing else of AutoCAD is imitated here.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;

namespace AcadHost
{
    public static class Program
    {
        // What cannot be read here (WPF types under Mono) has no methods and no command name.
        private static MethodInfo[] MethodsOf(Type type)
        {
            try { return type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly); }
            catch (System.Exception) { return new MethodInfo[0]; }
        }

        private static string CommandNameOf(MethodInfo method)
        {
            try { return method.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName; }
            catch (System.Exception) { return null; }
        }

        public static int Main(string[] args)
        {
            string commandName = args.Length > 0 ? args[0] : "MYTOOL";
            string pluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MyTool.dll");
            try
            {
                Assembly plugin = Assembly.LoadFrom(pluginPath);
                Type[] types;
                try { types = plugin.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); } // WPF types fail to load under Mono
                MethodInfo command = types
                    .SelectMany(MethodsOf)
                    .FirstOrDefault(m => string.Equals(CommandNameOf(m), commandName, StringComparison.OrdinalIgnoreCase));
                if (command == null)
                {
                    Console.Error.WriteLine($"Unknown command: {commandName}");
                    return 2;
                }

                Console.WriteLine($"Command: {commandName}");
                object owner = command.IsStatic ? null : Activator.CreateInstance(command.DeclaringType);
                command.Invoke(owner, null);
                return 0;
            }
            catch (System.Exception ex)
            {
                System.Exception cause = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Console.Error.WriteLine($"{commandName} failed: {cause.GetType().Name}: {cause.Message}");
                return 1;
            }
        }
    }
}
