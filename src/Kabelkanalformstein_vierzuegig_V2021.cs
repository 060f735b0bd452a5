#pragma warning disable 1591
using System;
using System.IO;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.Versioning;
using Microsoft.CSharp;

namespace Subassembly
{
	internal class Kabelkanalformstein_vierzuegig_V2021
		{
		#region Class Fields
		private static object _subassemblyProxy = null;
		private static MethodInfo _DrawMethod = null;
		private static MethodInfo _GetLogicalNamesMethod = null;
		private static MethodInfo _GetInputParametersMethod = null;
		private static MethodInfo _GetOutputParametersMethod = null;
		#endregion

		#region Constructor
		/// <summary>
		/// Runs once per type; if the proxy cannot be built or loaded, the type's initialization
		/// fails with the cause and no public method below can be used.
		/// </summary>
		static Kabelkanalformstein_vierzuegig_V2021 ()
		{
			string proxyDllPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "e8f2722c05e64b9a891d71297fdf9dc8_Proxy.dll");
			// The template is looked up beside the host executable, while the proxy lives beside
			// this assembly.
			string proxyGenTemplatePath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "ProxyDllTemplate.tpl");
			bool shouldCompileProxyDll = false;

			// A missing proxy forces a build; an existing one is rebuilt only when the template's
			// write time is newer.
			if(!File.Exists(proxyDllPath))
			{
				shouldCompileProxyDll = true;
			}
			else if(File.Exists(proxyGenTemplatePath))
			{
				DateTime dllTime = File.GetLastWriteTime(proxyDllPath);
				DateTime templateTime = File.GetLastWriteTime(proxyGenTemplatePath);
				if(dllTime < templateTime)
					shouldCompileProxyDll = true;
			}
			else
			{
				// Proxy exists but no template: keep the old proxy without comparing times; it is
				// loaded below.
			}

			if(shouldCompileProxyDll)
			{
				string srcCodes = File.ReadAllText(proxyGenTemplatePath);
				srcCodes = srcCodes.Replace("%SubassemblyClassName_Proxy%", "Kabelkanalformstein_vierzuegig_V2021");
				srcCodes = srcCodes.Replace("%XamlFileName_Proxy%", "e8f2722c05e64b9a891d71297fdf9dc8");
				srcCodes = srcCodes.Replace("%Version_Proxy%", "13.0.1361.0");

				string codeAssemblyinWindowsFormDll = "System.Windows.Forms.dll";
				string codeAssemblyinCSharpDll = "Microsoft.CSharp.dll";
				string codeAssemblyinSystemDll = "System.dll";

				string[] assembliesReferenced = new string[] { codeAssemblyinWindowsFormDll, codeAssemblyinCSharpDll, codeAssemblyinSystemDll};

				// The old file is removed first so a failed compile leaves no stale proxy behind;
				// the compile then throws before any load.
				if (File.Exists(proxyDllPath))
					File.Delete(proxyDllPath);
				CompileCodes(srcCodes, assembliesReferenced, proxyDllPath);
			}

			InitializeMethods(proxyDllPath);
		}

		private static void InitializeMethods(string dllFile)
		{
			// Any load, lookup or construction failure is passed on, so the type's initialization
			// fails with its cause.
			try
			{
				var assembly = System.Reflection.Assembly.LoadFrom(dllFile);
				var type = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Kabelkanalformstein_vierzuegig_V2021", true);
				_DrawMethod = type.GetMethod("Draw");
				_GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
				_GetInputParametersMethod = type.GetMethod("GetInputParameters");
				_GetOutputParametersMethod = type.GetMethod("GetOutputParameters");
				_subassemblyProxy = Activator.CreateInstance(type);
			}
			catch(Exception)
			{
				throw;
			}
		}

		private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
		{
			// Create and set the parameters of the compiler
			CompilerParameters compilerParameters = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
			compilerParameters.GenerateExecutable = false;

			using (CSharpCodeProvider csharpCodeProvider = new CSharpCodeProvider())
			{
				// Do the compile
				CompilerResults compile = csharpCodeProvider.CompileAssemblyFromSource(compilerParameters, sourceCodes);

				// Warnings are ignored; only errors abort, and this exception escapes the static
				// constructor as a type-initialization failure.
				if (compile.Errors.HasErrors)
				{
					throw new ApplicationException("Failed to compile assembly from source!" + compile.Errors.ToString());
					
				}
			}
		}
		#endregion
		#region Public Methods
		public void Draw()
		{
			_DrawMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetLogicalNames()
		{
			_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetOutputParameters()
		{
			_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetInputParameters()
		{
			_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
		}



#endregion

	}
}
#pragma warning restore 1591
