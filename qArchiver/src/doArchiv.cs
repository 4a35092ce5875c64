/*
 * Runs one archiving pass in a small status window. It first deletes dated folders under the
 * archive directory that are older than delArchiveAfter days. It then moves print jobs whose
 * transfer date is more than archiveAfter days old from each watched queue's written folder into a
 * per-date archive folder. Settings come from the section and key lines in iniArray, read through
 * getKeyValue. The work is a step machine in stepTimer_Tick: in interactive mode a one-second
 * countdown on tickTimer starts each step and flagTimer turns the doPurge and doClose flags into
 * the next countdown, while otherwise the constructor runs the steps in a loop and exits the
 * process.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Collections;

namespace qArchiver
{
	/// <summary>
	/// Summary description for doArchiv.
	/// </summary>
	public class doArchiv : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set by doArchive when it finishes; flagTimer_Tick clears it and starts the closing
		/// countdown.
		/// </summary>
		private bool doClose = false;
		/// <summary>
		/// Set by delArchives when it finishes; flagTimer_Tick clears it and starts a one-tick
		/// countdown to the archive step.
		/// </summary>
		private bool doPurge = false;
		private bool doLog = false;
		private System.Collections.ArrayList iniArray;
		private string logFileName;
		private System.Windows.Forms.ProgressBar progressBar1;
		private string baseArchivDir;
		private System.Threading.Timer stepTimer;
		private System.Threading.Timer tickTimer;
		private System.DateTime heute;
		/// <summary>
		/// heute minus purgeDays, with heute's time of day kept; archive folders dated before it
		/// are deleted.
		/// </summary>
		private System.DateTime loeschenVor;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.ListBox statusList;
		private System.Windows.Forms.Timer flagTimer;
		/// <summary>
		/// Countdown text; tickTimer_Tick replaces "$$$" with the remaining ticks.
		/// </summary>
		private string statusMsg;
		private System.Threading.TimerCallback tickTimerCb;
		private System.Threading.TimerCallback stepTimerCb;
		private int ticks;
		private int purgeDays;
		/// <summary>
		/// 0 purges, 1 archives, 2 and 3 only set countdowns, 99 closes the form.
		/// </summary>
		private int step = 0;
		private bool doInteraktiv;
		

		public void writeLogLine(string logLine)
		{
			if (!doLog) return;
			// Opens the log for appending with the system's default code page for each line,
			// creating it if missing.
			StreamWriter sw = new StreamWriter(logFileName, true, Encoding.Default);
			sw.Write(DateTime.Now.ToString()+": "+logLine+"\r\n");
			sw.Close();
		}

		public void enableTickTimer()
		{
			// Ticks every second; outside interactive mode this does nothing, so countdowns never
			// start there.
			if (doInteraktiv) tickTimer.Change(1000, 1000);
		}

		public void disableTickTimer()
		{
			// -1 is Timeout.Infinite, which stops the timer.
			tickTimer.Change(-1, -1);
		}

		public void enableStepTimer()
		{
			// One shot after 100 ms, because a period of -1 means no repeat.
			if (doInteraktiv) stepTimer.Change(100, -1);
		}

		public void disableStepTimer()
		{
			stepTimer.Change(-1, -1);
		}


		private System.ComponentModel.IContainer components;

		public doArchiv(System.Collections.ArrayList _iniArray, bool _doLog, string _logFileName, bool _doInteraktiv)
		{
			iniArray = _iniArray;
			doInteraktiv = _doInteraktiv;
			tickTimerCb = new TimerCallback(tickTimer_Tick);
			stepTimerCb = new TimerCallback(stepTimer_Tick);
			// Both timers are created stopped (due time -1) and only run once Change re-arms them.
			tickTimer = new System.Threading.Timer(tickTimerCb, null, -1, 1000);
			stepTimer = new System.Threading.Timer(stepTimerCb, null, -1, 100);
			baseArchivDir = getKeyValue("global", "archivedir");

			// Convert.ToInt16(null) yields 0, so without this key loeschenVor is the start time
			// and every dated folder up to today's is deleted, since folder dates fall at
			// midnight.
			purgeDays = Convert.ToInt16(getKeyValue("global", "delArchiveAfter"));
			doClose = false;
			doPurge = false;
			doLog = _doLog;
			logFileName = _logFileName;

			InitializeComponent();

			heute = DateTime.Now;
			step = 0;
			statusMsg = "Starte in $$$ Sekunden...";
			ticks = 5;
			
			writeLogLine("Autostart durch Parameter --archive");

			TimeSpan d = TimeSpan.FromDays(purgeDays);
			loeschenVor = heute-d;

			writeLogLine("Alle Archive vor "+loeschenVor.ToString()+" werden gelöscht (delArchiveAfter: "+purgeDays+")");
		

			if (!doInteraktiv)
			{
				writeLogLine("Interaktiver Modus AUS");
				statusMsg = "Starte...";
				while (step < 5) stepTimer_Tick(null);
				writeLogLine("Programm beendet");
				// Ends the process before the form is ever shown.
				System.Environment.Exit(0);
				return;
			}

			writeLogLine("Interaktiver Modus AN");
			// With ticks at 5 the label counts 4, 3, 2, 1; at 1 the step timer fires, so step 0
			// starts about 4.1 seconds later.
			enableTickTimer();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.statusLabel = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.statusList = new System.Windows.Forms.ListBox();
			this.flagTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// statusLabel
			// 
			this.statusLabel.Location = new System.Drawing.Point(8, 8);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(416, 32);
			this.statusLabel.TabIndex = 0;
			this.statusLabel.Text = "Starte in 5 Sekunden...";
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 40);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(424, 23);
			this.progressBar1.TabIndex = 1;
			// 
			// statusList
			// 
			this.statusList.Location = new System.Drawing.Point(8, 72);
			this.statusList.Name = "statusList";
			this.statusList.Size = new System.Drawing.Size(424, 56);
			this.statusList.TabIndex = 2;
			// 
			// flagTimer
			// 
			this.flagTimer.Enabled = true;
			this.flagTimer.Tick += new System.EventHandler(this.flagTimer_Tick);
			// 
			// doArchiv
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 132);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.statusList,
																		  this.progressBar1,
																		  this.statusLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "doArchiv";
			this.Text = "Archivierungsstatus";
			this.ResumeLayout(false);

		}
		#endregion

		private void UpdateStatus(string msg)
		{
			statusList.Items.Add(msg);

			// Selecting the newest item scrolls the list to it.
			statusList.SelectedIndex = statusList.Items.Count-1;
			statusList.Invalidate();
		}

		private DateTime getDateTimeFromString(string s)
		{
			// Reads digits at fixed positions, so "2004-07-02Z" gives year 2004, month 7, day 2;
			// the separators are not checked, and a short or non-numeric string throws.
			string year = s.Substring(0, 4);
			string month = s.Substring(5, 2);
			string day = s.Substring(8,2);
			DateTime date = new DateTime(Convert.ToInt16(year), Convert.ToInt16(month), Convert.ToInt16(day));
			return date;
		}

		private void stepTimer_Tick(Object sender)
		{
			// The timers call back on a pool thread; the steps use the form's controls, so they run
			// on the form's own thread.
			if (InvokeRequired)
			{
				BeginInvoke(stepTimerCb, sender);
				return;
			}
			if (step == 0)
			{
				statusLabel.Text = "Beginne Reinigung... Bitte warten...";
				statusLabel.Invalidate();
				disableTickTimer();
				writeLogLine("Bereinigung gestartet");
				delArchives(); // Alte Archivdaten löschen
				step = 1;
			} 
			else if (step == 1) 
			{
				statusLabel.Text = "Beginne Archivierung... Bitte warten...";
				statusLabel.Invalidate();
				writeLogLine("Archivierung gestartet");
				disableTickTimer();
				doArchive(); // Neue Daten archivieren
				step = 2;
			} 
			else if (step == 2)
			{
				statusMsg = "Lösche Archivdaten älter als "+purgeDays+" ... (in $$$ Sekunden)";
				ticks = 5;
				step = 3;
				enableTickTimer();
			}
			else if (step == 3)
			{
				statusMsg = "Archiviere Druckdateien... (in $$$ Sekunden)";
				ticks = 5;
				step = 99;
				enableTickTimer();
			}
			// Checked after the chain so that step 3 closes in the same call; in interactive mode
			// closeMessage sets 99 instead.
			if (step == 99) 
			{
				writeLogLine("Programm beendet");
				this.Close();
			}
			// Every call ends with the step timer stopped, so another step runs only after a
			// countdown re-arms it.
			disableStepTimer();
		}

		private string deleteFromHash(string baseName, string fullPath)
		{
			// Drops the trailing "written" plus separator (8 characters):
			// D:\Print\queue\reports\written\ becomes D:\Print\queue\reports\hashes\.
			string hashPath = fullPath.Substring(0, fullPath.Length-8)+"hashes"+Path.DirectorySeparatorChar;
			DirSearcher d = new DirSearcher(hashPath);
			d.Extensions = "*.md5";
			d.SearchFiles(false);

			string line = "";
			string lineRead = "";
			ArrayList lines = new ArrayList();
			bool matched = false;
			string hashFileName = "";

			UpdateStatus("Durchsuche Hashtabelle nach Datei "+baseName+"...");
			foreach (FileInfo fi in d.Files)
			{
				matched = false;
				lines.Clear();
				hashFileName = fi.FullName;
				FileStream hashFile = File.Open(fi.FullName, FileMode.Open);
				while (true) 
				{
					lineRead = readLine(hashFile);
					// readLine returns "" at end of file and for a blank line, so either ends the
					// scan of this file.
					if (lineRead=="") break;
					if (lineRead.IndexOf(baseName) >=0) 
					{
						matched = true;
						// The result is the matching line, a line break, then the path of the hash
						// file it came from.
						line = lineRead+"\r\n"+fi.FullName;
					} 
					else
						lines.Add(lineRead+"\r\n");
				}
				hashFile.Close();
				// Only the first hash file with a match is rewritten without that line, or deleted
				// if nothing else remains; null means no file matched.
				if (matched)
				{
					UpdateStatus("Entferne aus Hash-Tabelle...");
					if (lines.Count > 0)
					{
						StreamWriter hashOut = new StreamWriter(hashFileName);
						foreach (string l in lines)
						{
							hashOut.Write(l);
						}					
						hashOut.Close();
					} 
					else File.Delete(hashFileName);
					return line;
				}					
			}
			return null;
		}

		private void doArchive()
		{
			DirSearcher dirSearcher = new DirSearcher();
			UpdateStatus("Beginne Archivierung...");
			writeLogLine("Suche Queueverzeichnisse...");
			System.Collections.ArrayList queues = new ArrayList();
			int archivDays = Convert.ToInt16(getKeyValue("global", "archiveAfter"));
			// Queue keys "1" to "99" under [watchqueue] are read in order, stopping at the first
			// missing number.
			for (int i=1;i<100;i++)
			{
				string buf = getKeyValue("watchqueue", i.ToString());
				if (buf==null) break;
				queues.Add(buf+Path.DirectorySeparatorChar+"written");
				writeLogLine("Queuedir gefunden: "+buf);
			}
			writeLogLine("Durchsuche Queueverzeichnisse...");
			foreach (string queue in queues)
			{
				dirSearcher.SourceDirectory = queue;
				writeLogLine("Suche in Ordner: "+queue);
				dirSearcher.Extensions = "*.ctrl";
				dirSearcher.SearchFiles(false);
				string line, hash;
				foreach (FileInfo f in dirSearcher.Files)
				{
					hash="";
					bool found=false;
					FileStream inFile = File.OpenRead(f.FullName);
					while (inFile.Length != inFile.Position)
					{
						line = readLine(inFile);
						// The hash line must come before the dtTransfer line, because reading
						// stops once a job is archived.
						if (line.StartsWith("hash ")) hash=line.Remove(0,5);
						if (line.StartsWith("dtTransfer") && (!line.StartsWith("dtTransfer = \"\";")))
						{
							// For a line dtTransfer = "2004-07-02Z"; this leaves 2004-07-02Z; and
							// that trailing semicolon is what cleanUp splits on.
							string tstr = line.Substring(line.IndexOf("=")+1);
							tstr = tstr.Replace("\"", "");
							tstr = tstr.Replace(" ", "");
							DateTime dt;
							// An unreadable date leaves the job in the queue; the break lets the
							// control file be closed below and the next job be read.
							try
							{
								dt = getDateTimeFromString(tstr);
							}
							catch (Exception e)
							{
								writeLogLine("Datum nicht lesbar in "+f.FullName+" ("+e.Message+")");
								break;
							}
							TimeSpan diff = DateTime.Now-dt;
							// With archiveAfter 30, a job 30 days and some hours old has Days 30
							// and stays; at 31 days it is archived; 0 archives every dated job.
							if ((diff.Days>archivDays) || (archivDays==0))
							{
								// The control file is closed before cleanUp moves it; found stops
								// the later Close from running again.
								inFile.Close();
								found = true;
								writeLogLine("Druckdaten gefunden: "+f.FullName);
								cleanUp(tstr+f.FullName, hash);
								break;
							}
						}
					}
					if (!found) inFile.Close();
				}
			}
			writeLogLine("Archivierung beendet");
			UpdateStatus("Archivierung beendet!");
			doClose = true;
		}

		private void cleanUp(string fi, string hashValue)
		{
			/* 
			 * fi: z.B.
			 * 2004-07-02Z;D:\Print\queue\reports\written\movex_doc_100006.ctrl
			 */

			ArrayList extensions = new ArrayList();
			ArrayList subDirs = new ArrayList();
			extensions.Add(".ctrl");
			extensions.Add(".prn");
			subDirs.Add(".subdocs");
			subDirs.Add(".annexes");

			string fileDate = fi.Substring(0,10);
			/* fileDate: z.B. 2004-07-02 */

			
			string archivedFile;
			string temp = fi.Substring(fi.IndexOf(";")+1);
			/* temp: z.B. D:\Print\queue\reports\written\movex_doc_100006.ctrl */
	
			string rawFileName = temp.Substring(0, temp.LastIndexOf(".")).Substring(temp.LastIndexOf(Path.DirectorySeparatorChar)+1);
			/* rawFileName: z.B. movex_doc_100006 */
	
			string srcDir = temp.Substring(0, temp.LastIndexOf(Path.DirectorySeparatorChar)+1);
			/* srcDir: z.B. D:\Print\queue\reports\written\ */
	
			archivedFile = baseArchivDir+Path.DirectorySeparatorChar+fileDate+Path.DirectorySeparatorChar;

			// Same hashes folder derivation as in deleteFromHash.
			string tmpDir = srcDir.Substring(0,srcDir.Length-8)+"hashes"+Path.DirectorySeparatorChar;
			string hf = tmpDir+hashValue+".md5";
			if (File.Exists(hf)) 
				File.Delete(hf);

			UpdateStatus("Archiviere "+rawFileName);

			try
			{
				writeLogLine("Erzeuge Ordner "+archivedFile);
				Directory.CreateDirectory(archivedFile);
			} 
			catch (Exception e)
			{
				// Without its folder the job can't be archived; it stays in the queue.
				writeLogLine("Ordner konnte nicht erzeugt werden: "+archivedFile+" ("+e.Message+")");
				return;
			}
			// Overwrites any earlier archivInfo for this job; it records the source folder so the
			// job's origin is kept.
			StreamWriter aiSw = new StreamWriter(archivedFile+rawFileName+".archivInfo", false);
			aiSw.WriteLine(srcDir);
			aiSw.WriteLine("");
			aiSw.Close();

			writeLogLine("Erzeuge Archivinfo-Datei...");
			
			foreach (string ext in extensions)
			{
				string fiName = rawFileName+ext;
				try
				{
					if (File.Exists(srcDir+fiName)) 
					{
						// File.Move throws if the target already exists; that is logged and the
						// file stays in the queue.
						File.Move(srcDir+fiName, archivedFile+fiName);
						writeLogLine("Bewegen erfolgreich: "+srcDir+fiName+" -> "+archivedFile+fiName);
					}
				}
				catch
				{
					writeLogLine("Bewegen fehlgeschlagen: "+srcDir+fiName+" -> "+archivedFile+fiName);
				}
			}
			foreach (string subDir in subDirs)
			{
				// Job side folders are moved whole, next to the files, under the same base name.
				if (Directory.Exists(srcDir+rawFileName+subDir))
				{
					try
					{
						Directory.Move(srcDir+rawFileName+subDir, archivedFile+rawFileName+subDir);
						writeLogLine("Bewegen erfolgreich: "+srcDir+rawFileName+subDir+" -> "+archivedFile+rawFileName+subDir);
					}
					catch
					{
						writeLogLine("Bewegen fehlgeschlagen: "+srcDir+rawFileName+subDir+" -> "+archivedFile+rawFileName+subDir);
					}
				}
			}
		}

		private string readLine(FileStream inFile)
		{
			int b=0;
			string line="";
			while (true)
			{
				b = inFile.ReadByte();
				// Each byte becomes one char and a line feed ends the line.
				if ((b==-1) || (b==10)) break;
				line = line+Convert.ToChar(b);
			}

			// A final line with no line feed is returned as "", which callers treat as the end.
			if(b==-1) return "";

			// Trim also removes the carriage return left by CRLF endings.
			line=line.Trim();
			return line;
		}

		private void delArchives()
		{
			string archivedFile;
			string baseArchivedFile = getKeyValue("global", "archivedir");
			DirSearcher d = new DirSearcher(baseArchivedFile);
			d.SearchDirs(false);
			UpdateStatus("Lösche alte Archivdateien...");
			foreach (DirectoryInfo n in d.Dirs)
			{
				archivedFile = n.FullName;
				// Only folders whose name starts with "20" are taken as dates; others are left
				// alone.
				if (archivedFile.Substring(archivedFile.LastIndexOf(Path.DirectorySeparatorChar)+1).StartsWith("20"))
				{
					try
					{
						DateTime dt = getDateTimeFromString(archivedFile.Substring(archivedFile.LastIndexOf(Path.DirectorySeparatorChar)+1));
					
						// With delArchiveAfter 90, the folder from exactly 90 days ago is also
						// deleted, since its midnight date is earlier than loeschenVor's time of
						// day.
						if (dt<loeschenVor)
						{
							UpdateStatus("Lösche alte Daten vom "+dt.ToString("D")+" ...");
							try
							{
								Directory.Delete(archivedFile, true);
								writeLogLine("Archiv gelöscht: "+archivedFile);
							} 
							catch 
							{
								writeLogLine("Archiv konnte nicht komplett gelöscht werden: "+archivedFile);
							}
						}
					}
					catch (Exception e)
					{
						// A folder name that is not a readable date is logged and skipped.
						writeLogLine("Allgemeiner Fehler! ("+e.Message+")");
					}
				}
			}
			UpdateStatus("Bereinigung beendet!");
			writeLogLine("Bereinigung beendet");
			doPurge = true;
		}

		private void closeMessage()
		{
			// Sets step 99, so when this countdown reaches 1 the step timer closes the form.
			statusMsg = "Beende Program in $$$ Sekunden...";
			ticks = 5;
			enableTickTimer();
			step=99;
		}

		private void tickTimer_Tick(Object sender)
		{
			if (InvokeRequired)
			{
				BeginInvoke(tickTimerCb, sender);
				return;
			}
			writeLogLine("tickTimer_Tick() - > Tick! (Ticks: "+ticks.ToString()+")");
			ticks--;
			statusLabel.Text = statusMsg.Replace("$$$", Convert.ToString(ticks));
			// The step fires as ticks goes from 2 to 1, so the label never shows 0.
			if (ticks == 1)
			{
				disableTickTimer();
				enableStepTimer();
			}
		}

		private string getKeyValue(string sektion, string key)
		{
			string curr = "global";
			string k;
			string v;
			foreach (string buffer in iniArray) 
			{
				// A header "[name]" sets the current section; lines before any header count as
				// "global".
				if (buffer.StartsWith("["))
					curr=buffer.Trim().Substring(1, buffer.Trim().IndexOf("]")-1);
				else 
				{
					k = buffer.Split('=')[0].ToLower();
					// The value is the text between the first and second '=', untrimmed; names
					// match without case, and the first match wins.
					v = buffer.Split('=')[1];
					if ((curr.ToLower() == sektion.ToLower()) && ((k.ToLower() == key.ToLower())))
						return v;
				}
			}
			return null;
		}

		private void flagTimer_Tick(object sender, System.EventArgs e)
		{
			// This runs on the UI thread. It turns the doPurge flag set by delArchives into a short
			// countdown to the archive step, and the doClose flag set by doArchive into the
			// closing countdown.
			if (doClose) 
			{
				closeMessage();
				doClose = false;
			}
			if (doPurge) 
			{
				// ticks 2 means a single tick, so the archive step follows about one second after
				// purging.
				ticks=2;
				enableTickTimer();
				doPurge = false;
			}
		}
	}
}
