/*
 * Runs Host.exe under mono in a fresh temp folder holding copies of the host, the template and
 * Subassembly.dll, then compares the host's standard output with the four expected call lines. The
 * cases check that a first run leaves the proxy DLL beside the template, that a template older
 * than the proxy is ignored while a newer one is rebuilt, that an existing proxy loads without the
 * template, and that an uncompilable template fails with no proxy left.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
	// Each case runs the stand-in host in its own folder, since the plug-in's static constructor runs once a process.
	public class ProxyTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		private string Template { get { return Path.Combine(_folder, "ProxyDllTemplate.tpl"); } }

		private string Proxy { get { return Path.Combine(_folder, "e8f2722c05e64b9a891d71297fdf9dc8_Proxy.dll"); } }

		public ProxyTests()
		{
			Directory.CreateDirectory(_folder);
			foreach (string file in new string[] { "Host.exe", "ProxyDllTemplate.tpl", "Subassembly.dll" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_folder, file));
		}

		public void Dispose()
		{
			Directory.Delete(_folder, true);
		}

		private static string Calls(string prefix)
		{
			string output = "";
			foreach (string call in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
				output += prefix + call + " Kabelkanalformstein_vierzuegig_V2021 e8f2722c05e64b9a891d71297fdf9dc8 13.0.1361.0\n";
			return output;
		}

		private int Run(out string output, out string error)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "Host.exe Subassembly.dll Subassembly.Kabelkanalformstein_vierzuegig_V2021");
			start.WorkingDirectory = _folder;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			using (Process host = Process.Start(start))
			{
				// Reading standard error asynchronously while standard output is read to the end
				// avoids a deadlock if the host fills the error pipe first.
				var errorRead = host.StandardError.ReadToEndAsync();
				output = host.StandardOutput.ReadToEnd();
				host.WaitForExit();
				error = errorRead.Result;
				return host.ExitCode;
			}
		}

		private string Run()
		{
			string output, error;
			// The captured standard error becomes the assertion message, so a failing host shows
			// why.
			Assert.True(Run(out output, out error) == 0, error);
			return output;
		}

		private void ChangeTemplate(string text, TimeSpan sinceProxy)
		{
			File.WriteAllText(Template, text);
			// The template's time is set relative to the proxy's, so minus one hour makes it older
			// (proxy kept) and plus one hour makes it newer (rebuilt).
			File.SetLastWriteTime(Template, File.GetLastWriteTime(Proxy) + sinceProxy);
		}

		[Fact]
		public void FirstLoadBuildsProxyAndForwardsTheFourCalls()
		{
			Assert.Equal(Calls(""), Run());
			Assert.True(File.Exists(Proxy));
		}

		[Fact]
		public void ProxyIsRebuiltOnlyForANewerTemplate()
		{
			Run();
			// Prefixing each Console.WriteLine string literal makes a rebuilt proxy's output
			// distinguishable from the original's.
			string changed = File.ReadAllText(Template).Replace("Console.WriteLine(\"", "Console.WriteLine(\"changed ");
			ChangeTemplate(changed, TimeSpan.FromHours(-1));
			Assert.Equal(Calls(""), Run());
			ChangeTemplate(changed, TimeSpan.FromHours(1));
			Assert.Equal(Calls("changed "), Run());
		}

		[Fact]
		public void ExistingProxyIsLoadedWithoutTemplate()
		{
			Run();
			File.Delete(Template);
			Assert.Equal(Calls(""), Run());
		}

		[Fact]
		public void TemplateThatDoesNotCompileFailsAndLeavesNoProxy()
		{
			// This first run creates a proxy, so the final assertion shows the failed rebuild
			// leaves none in its place.
			Run();
			ChangeTemplate("not C#", TimeSpan.FromHours(1));
			string output, error;
			Assert.NotEqual(0, Run(out output, out error));
			Assert.Contains("Failed to compile assembly from source!", error);
			Assert.False(File.Exists(Proxy));
		}
	}
}
