// Stand-in for the CAD host: loads the plug-in's assembly, creates its class by full name and makes the host's four calls.
using System;
using System.Reflection;

namespace Host
{
	internal static class Program
	{
		private static void Main(string[] args)
		{
			Assembly assembly = Assembly.LoadFrom(args[0]);
			Type type = assembly.GetType(args[1], true);
			object subassembly = Activator.CreateInstance(type, true);
			foreach (string call in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
				type.GetMethod(call).Invoke(subassembly, null);
		}
	}
}
