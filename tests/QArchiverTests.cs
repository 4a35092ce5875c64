/*
 * Runs the built qArchiver in a Gui temp folder and checks its effects on files, its log and its
 * message boxes. makeQueue writes a config and a queue holding an old job and three jobs that must
 * stay. The GUI tests click at fixed window coordinates and answer the boxes in the order the
 * program opens them. DirSearcher is tested directly, with no process.
 */
using System;
using System.IO;
using System.Linq;
using qArchiver;
using Xunit;

namespace Tests
{
	public class QArchiverTests
	{
		/// <summary>
		/// Gui.Start copies the assembly of this type beside the temp folder and runs it under
		/// mono.
		/// </summary>
		static readonly Type program = typeof(qArchiver.qArchiver);
		/// <summary>
		/// This is today's date in the same yyyy-MM-dd form the archive folders and transfer dates
		/// use, so anything dated with it counts as young.
		/// </summary>
		static readonly string today = DateTime.Now.ToString("yyyy-MM-dd");

		/// <summary>
		/// qArchiver.cfg beside the exe; a queue with an old job (ctrl, prn, subdocs and its hash),
		/// a job too young, one without a date and one whose date can't be read.
		/// </summary>
		static void makeQueue(Gui g)
		{
			// The config sits beside the exe; the [global] age settings decide which jobs are
			// archived and which archives are purged, and watchqueue entry 1 is the queue folder.
			g.Write("qArchiver.cfg", "[global]\narchivedir=" + g.At("archiv") + "\ndelArchiveAfter=30\narchiveAfter=3\n"
				+ "[watchqueue]\n1=" + g.At("queue") + "\n");
			// The ctrl names hash abc, matching hashes/abc.md5, and its transfer date becomes the
			// archive subfolder the job moves into.
			g.Write("queue/written/alt.ctrl", "hash abc\ndtTransfer = \"2020-01-05Z\";\n");
			g.Write("queue/written/alt.prn", "x");
			g.Write("queue/written/alt.subdocs/s1.prn", "x");
			g.Write("queue/hashes/abc.md5", "abc\n");
			// Three jobs must stay in the queue: one dated today, one with an empty date, and one
			// whose month and day are not zero-padded, which the log reports as unreadable.
			g.Write("queue/written/jung.ctrl", "hash def\ndtTransfer = \"" + today + "Z\";\n");
			g.Write("queue/written/leer.ctrl", "hash ghi\ndtTransfer = \"\";\n");
			g.Write("queue/written/kaputt.ctrl", "hash jkl\ndtTransfer = \"2020-1-5Z\";\n");
		}

		/// <summary>
		/// Both argument sets, with and without --interactive, must archive the same way and exit
		/// with 0.
		/// </summary>
		[Theory]
		[InlineData("--archive --log log.txt")]
		[InlineData("--archive --interactive --log log.txt")]
		public void ArchiveMovesOldJobsAndPurgesOldArchives(string args)
		{
			using (Gui g = new Gui())
			{
				makeQueue(g);
				// One archive folder is old enough to be purged; the next is dated today and must
				// survive.
				g.Write("archiv/2019-01-01/x.prn", "x");
				g.Write("archiv/" + today + "/y.prn", "x");
				g.Start(program, args);
				Assert.Equal(0, g.WaitExit(90));

				string arc = g.At("archiv/2020-01-05/");
				Assert.True(File.Exists(arc + "alt.ctrl") && File.Exists(arc + "alt.prn") && File.Exists(arc + "alt.subdocs/s1.prn"));
				Assert.False(File.Exists(g.At("queue/written/alt.prn")) || Directory.Exists(g.At("queue/written/alt.subdocs")));
				// The first line of archivInfo is the folder the job was moved out of, ending with
				// a directory separator.
				Assert.Equal(g.At("queue/written") + Path.DirectorySeparatorChar, File.ReadAllLines(arc + "alt.archivInfo")[0]);
				// Archiving also removes the hash file named in the job's ctrl.
				Assert.False(File.Exists(g.At("queue/hashes/abc.md5")));
				Assert.False(Directory.Exists(g.At("archiv/2019-01-01")));
				Assert.True(File.Exists(g.At("archiv/" + today + "/y.prn")));
				Assert.True(File.Exists(g.At("queue/written/jung.ctrl")) && File.Exists(g.At("queue/written/leer.ctrl")) && File.Exists(g.At("queue/written/kaputt.ctrl")));
				string log = File.ReadAllText(g.At("log.txt"));
				Assert.Contains("Archiv gelöscht: " + g.At("archiv/2019-01-01"), log);
				Assert.Contains("Druckdaten gefunden: " + g.At("queue/written/alt.ctrl"), log);
				Assert.Contains("Datum nicht lesbar in " + g.At("queue/written/kaputt.ctrl"), log);
				Assert.Contains("Programm beendet", log);
			}
		}

		[Fact]
		public void RestoreMovesTheArchiveBackAndRemovesItsInfo()
		{
			using (Gui g = new Gui())
			{
				makeQueue(g);
				g.Start(program, "--archive");
				g.WaitExit();
				string arc = g.At("archiv/2020-01-05/");
				Assert.True(File.Exists(arc + "alt.archivInfo"));

				// Without arguments the window opens. The click and keys rely on its layout, so
				// the test judges the restore by files reappearing in the queue.
				g.Start(program);
				g.Click(g.Window("qArchiver"), 100, 27);
				g.Keys("Tab space");
				Gui.Until(() => File.Exists(g.At("queue/written/alt.prn")), "restore");
				g.Answer();
				Gui.Until(() => !File.Exists(arc + "alt.archivInfo"), "archivInfo removed");
				Assert.True(File.Exists(g.At("queue/written/alt.ctrl")) && File.Exists(g.At("queue/written/alt.subdocs/s1.prn")));
				// Only the contents of the dated folder move back; the folder itself stays and is
				// empty.
				Assert.Empty(Directory.GetFileSystemEntries(arc));
			}
		}

		[Fact]
		public void DeleteAsksThenDeletesAndRefreshesTheList()
		{
			using (Gui g = new Gui())
			{
				makeQueue(g);
				g.Write("archiv/2020-01-05/a.prn", "x");
				g.Start(program, "--log log.txt");
				string main = g.Window("qArchiver");

				g.Click(main, 100, 27);
				// In the title pattern, .* stands for the umlaut in the confirm window's title.
				g.Click(g.Window("Archiv l.*schen"), 10, 10);
				// After No, one more box must be closed, and the archive file must still exist.
				g.Answer("No");
				g.Answer();
				Assert.True(File.Exists(g.At("archiv/2020-01-05/a.prn")));

				g.Click(main, 100, 27);
				g.Click(g.Window("Archiv l.*schen"), 10, 10);
				g.Answer("Yes");
				g.Answer();
				string[] parts = null;
				// The log is split at the success message; the text after it must already contain
				// the searches-done line, proving the list was rebuilt after the delete.
				Gui.Until(() => (parts = File.ReadAllText(g.At("log.txt")).Split(new[] { "Löschen des Archives erfolgreich" }, StringSplitOptions.None)).Length > 1
					&& parts[1].Contains("Alle Suchen durchgeführt"), "the list refreshed after the delete");
				Assert.False(Directory.Exists(g.At("archiv/2020-01-05")));
				// Skipping the rest of the success line, no later log text names the deleted
				// folder's date.
				Assert.DoesNotContain("2020-01-05", parts[1].Substring(parts[1].IndexOf('\n')));
			}
		}

		[Fact]
		public void HelpShowsParametersBeforeTheWindow()
		{
			using (Gui g = new Gui())
			{
				makeQueue(g);
				g.Start(program, "--help");
				// The help box appears while no main window is visible; Find returns "" when
				// xdotool matches nothing.
				g.Window("OK");
				Assert.Equal("", Gui.Find("qArchiver"));
				g.Answer();
				g.Window("qArchiver");
			}
		}

		[Fact]
		public void MissingSettingsGiveTheirMessages()
		{
			using (Gui g = new Gui())
			{
				// Without a config, two boxes come up and the log records the abort. The test then
				// kills the process instead of waiting for it to exit.
				g.Start(program, "--log log.txt");
				g.Answer();
				g.Answer();
				Gui.Until(() => File.Exists(g.At("log.txt")) && File.ReadAllText(g.At("log.txt")).Contains("Abbruch: Archivierungsorder konnte nicht gefunden werden."), "log line");
				g.Proc.Kill();
				g.Proc.WaitForExit(10000);

				// A line without '=' makes the settings unreadable: its message, then the program ends.
				g.Write("qArchiver.cfg", "[global]\narchivedir=" + g.At("archiv") + "\nkaputt\n");
				// With the unreadable config and --archive, the program shows one box and then
				// exits with 0.
				g.Start(program, "--archive");
				g.Answer();
				Assert.Equal(0, g.WaitExit(30));
			}
		}

		[Fact]
		public void DirSearcherSplitsPatternsSearchesSubfoldersAndClears()
		{
			using (Gui g = new Gui())
			{
				g.Write("a.prn", "x");
				g.Write("b.ctrl", "x");
				g.Write("c.txt", "x");
				g.Write("sub/d.prn", "x");
				g.Write("sub/deeper/e.prn", "x");
				DirSearcher d = new DirSearcher(g.Dir);
				d.Extensions = "*.prn;*.ctrl";
				// false searches only the top folder; the patterns are separated by semicolons.
				d.SearchFiles(false);
				Assert.Equal(new[] { "a.prn", "b.ctrl" }, d.Files.Cast<FileInfo>().Select(f => f.Name).OrderBy(n => n));

				d.Extensions = "*.prn";
				d.SearchFiles(true);
				Assert.Equal(new[] { "a.prn", "d.prn", "e.prn" }, d.Files.Cast<FileInfo>().Select(f => f.Name).OrderBy(n => n));

				d.SearchDirs(false);
				// Calling SearchDirs twice still gives one entry, so each search replaces earlier
				// results; Files keeps the three from the last file search.
				d.SearchDirs(false);
				Assert.Equal(new[] { "sub" }, d.Dirs.Cast<DirectoryInfo>().Select(f => f.Name));
				Assert.Equal(3, d.Files.Count);
				d.SearchDirs(true);
				Assert.Equal(new[] { "deeper", "sub" }, d.Dirs.Cast<DirectoryInfo>().Select(f => f.Name).OrderBy(n => n));
			}
		}
	}
}
