// Stand-in for InstallUtil, the host program that loads installer assemblies. Mono's
// installutil.exe hands no /Name=value parameters to the installers, takes a path that starts
// with / for an option, and runs Install for /u, so it can't run FlashBack's installers:
//   InstallUtil.exe [/u] [/Name=value ...] ASSEMBLY.dll
// Each public installer with RunInstaller(true) gets a context of the parameters (its log goes
// to the console); Install then Commit save their states beside the assembly (.InstallState),
// and /u hands each its saved state to Uninstall.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Soap;

public class InstallUtil
{
	static int Main(string[] i_args)
	{
		bool uninstall = false;
		string assembly = null;
		// Set one by one: Mono's InstallContext lowercases the values it parses.
		InstallContext context = new InstallContext(null, new string[] { "LogToConsole=true" });
		foreach (string arg in i_args)
		{
			if (File.Exists(arg))
				assembly = Path.GetFullPath(arg);
			else if (arg == "/u" || arg == "/uninstall" || arg == "-u")
				uninstall = true;
			else if (arg.IndexOf('=') > 0)
				context.Parameters[arg.Substring(0, arg.IndexOf('=')).TrimStart('/', '-')] = arg.Substring(arg.IndexOf('=') + 1);
		}
		if (assembly == null)
		{
			Console.Error.WriteLine("Usage: InstallUtil.exe [/u] [/Name=value ...] ASSEMBLY.dll");
			return 1;
		}
		string stateFile = Path.ChangeExtension(assembly, ".InstallState");
		SoapFormatter formatter = new SoapFormatter();
		try
		{
			Hashtable states = new Hashtable();
			if (uninstall)
			{
				using (FileStream file = File.OpenRead(stateFile))
					states = (Hashtable)formatter.Deserialize(file);
			}
			foreach (Type type in Assembly.LoadFrom(assembly).GetExportedTypes())
			{
				if (!typeof(Installer).IsAssignableFrom(type) || !RunInstallerAttribute.Yes.Equals(TypeDescriptor.GetAttributes(type)[typeof(RunInstallerAttribute)]))
					continue;
				Installer installer = (Installer)Activator.CreateInstance(type);
				installer.Context = context;
				Console.WriteLine((uninstall ? "Uninstalling " : "Installing ") + type.FullName);
				if (uninstall)
				{
					installer.Uninstall((IDictionary)states[type.FullName]);
				}
				else
				{
					Hashtable state = new Hashtable();
					installer.Install(state);
					installer.Commit(state);
					states[type.FullName] = state;
				}
			}
			if (uninstall)
			{
				File.Delete(stateFile);
			}
			else
			{
				using (FileStream file = File.Create(stateFile))
					formatter.Serialize(file, states);
			}
		}
		catch (Exception ex)
		{
			Console.Error.WriteLine(ex.Message);
			return 1;
		}
		Console.WriteLine(uninstall ? "The uninstall has completed." : "The install has completed.");
		return 0;
	}
}
