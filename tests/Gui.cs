using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Starts a built program under mono in its own folder, as its users do, and drives it with
	/// xdotool on the display in DISPLAY.
	/// </summary>
	public sealed class Gui : IDisposable
	{
		public readonly string Dir;
		public Process Proc;
		/// <summary>Set, the program reaches the web through this proxy.</summary>
		public string Proxy;
		/// <summary>Set, the program runs with this HOME (and the certificates it trusts there).</summary>
		public string Home;

		public Gui()
		{
			Dir = Path.Combine(Path.GetTempPath(), "gui" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Dir);
		}

		public string At(string rel)
		{
			return Path.Combine(Dir, rel);
		}

		public void Write(string rel, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(At(rel)));
			File.WriteAllText(At(rel), text);
		}

		public void Start(Type program, params string[] args)
		{
			string exe = At(Path.GetFileName(program.Assembly.Location));
			File.Copy(program.Assembly.Location, exe, true);
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args));
			psi.WorkingDirectory = Dir;
			psi.UseShellExecute = false;
			if (Proxy != null) psi.EnvironmentVariables["http_proxy"] = Proxy;
			if (Home != null) psi.EnvironmentVariables["HOME"] = Home;
			Proc = Process.Start(psi);
		}

		public int WaitExit(int seconds = 60)
		{
			Assert.True(Proc.WaitForExit(seconds * 1000), "program did not end");
			return Proc.ExitCode;
		}

		public static void Until(Func<bool> cond, string what, int seconds = 30)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!cond())
			{
				Assert.True(DateTime.Now < end, "timed out waiting for " + what);
				Thread.Sleep(200);
			}
		}

		public static string Xdo(string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("xdotool", args);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			using (Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit(10000);
				return output.Trim();
			}
		}

		public static string Find(string title)
		{
			return Xdo("search --onlyvisible --name \"^" + title + "$\"").Split('\n')[0];
		}

		/// <summary>Waits for a window whose whole title fits the pattern and returns its id.</summary>
		public string Window(string title)
		{
			string id = "";
			Until(() => (id = Find(title)) != "", "window " + title);
			return id;
		}

		public void Click(string window, int x, int y)
		{
			Xdo("mousemove --window " + window + " " + x + " " + y + " click 1");
			Thread.Sleep(500);
		}

		/// <summary>Closes the open message box with a click on its button.</summary>
		public void Answer(string button = "OK")
		{
			string box = Window(button);
			Click(box, 10, 10);
			Until(() => Find(button) != box, "message box to close");
		}

		public void Keys(string keys)
		{
			Xdo("key --delay 100 " + keys);
			Thread.Sleep(300);
		}

		public void Type(string text)
		{
			Xdo("type --delay 30 \"" + text + "\"");
		}

		public void Dispose()
		{
			if (Proc != null && !Proc.HasExited)
			{
				Proc.Kill();
				Proc.WaitForExit(10000);
			}
			try { Directory.Delete(Dir, true); } catch { }
		}
	}
}
