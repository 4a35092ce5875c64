/*
 * Shows a window listing the archive folders under a configured directory, and lets the user move
 * an archive's contents back or delete the archive. The constructor first reads the command-line
 * switches. It then loads qArchiver.cfg from the executable's folder into raw lines, which
 * getKeyValue searches, and fills the list through getView. With --archive it instead hands the
 * config lines and log settings to the doArchiv dialog, then closes through closeTimer. Restore
 * and delete both rebuild paths from archivDir plus the selected list name, and they refresh the
 * list afterwards.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using System.Threading;

namespace qArchiver {
	public class qArchiver : System.Windows.Forms.Form  {
		public bool doArchiv;
		private string logFileName;
		public bool doLog;
		public string[] argv;
		private bool doInteraktiv;
		/// <summary>
		/// Root folder that getView scans; restore and delete append the selected archive name to
		/// it.
		/// </summary>
		public string archivDir;
		
		/// <summary>
		/// Config lines as stored by LoadFromFile, untrimmed and without comments or blank lines;
		/// getKeyValue searches them.
		/// </summary>
		private ArrayList iniArray;
		/// <summary>
		/// Full paths of the folders getView found, each kept once.
		/// </summary>
		public ArrayList archivDirs;
		public System.Collections.ArrayList printFiles;

		public int purgeDays;
		private DirSearcher dirSearch;
		public System.Windows.Forms.ColumnHeader hdrArchivId;
		private System.Windows.Forms.ColumnHeader hdrArchivname;
		private System.Windows.Forms.Button btnRestore;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.ListView archivView;
		private System.Windows.Forms.Timer closeTimer;
		private System.Windows.Forms.ColumnHeader hdrDokumente;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Reads characters 0–3 as the year, 5–6 as the month and 8–9 as the day, so the separators
		/// at positions 4 and 7 can be any character; a shorter string makes Substring throw.
		/// </summary>
		private System.DateTime getDateTimeFromString(string s) {
			string sy = s.Substring(0,4);
			string sm = s.Substring(5,2);
			string sd = s.Substring(8,2);

			DateTime dt = new DateTime( Convert.ToInt16(sy),
				Convert.ToInt16(sm), Convert.ToInt16(sd) );

			return dt;
		}
		
		/// <summary>
		/// Builds the line byte by byte, one char per byte, until LF. Trim then drops a trailing
		/// CR. If end of file is reached before an LF, it returns null even when characters were
		/// read, so a last line needs a line break.
		/// </summary>
		private string readLine(FileStream inFile) {
			int nbyte = 0;
			string l = "";

			while(true) {
				nbyte = inFile.ReadByte();
				if(nbyte == -1 || nbyte == 10) break;
				l = l + Convert.ToChar(nbyte);
			}

			if(nbyte == -1) return null;

			l = l.Trim();
			return l;
		} 

		/// <summary>
		/// Reopens the log in append mode for every entry, so no handle stays open between calls;
		/// each line is prefixed with the current time.
		/// </summary>
		public void writeLogLine(string logLine) {
			if(!doLog) return;
			StreamWriter logFile = new StreamWriter(logFileName, true, System.Text.Encoding.Default);
			logFile.Write(DateTime.Now.ToString() + ": " + logLine + "\r\n");
			logFile.Close();
		}

		public qArchiver() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			doArchiv = false;
			doInteraktiv = false;
			int i;
 			iniArray = new ArrayList();
			argv = System.Environment.GetCommandLineArgs();

			// Index 0 is the program path, so parsing starts at 1. The help switch only shows a
			// message, and startup carries on.
			for(i=1;i<argv.Length;i++) {
				string arg = argv[i];
				if(arg.ToLower() == "--archive") doArchiv = true;
				if(arg.ToLower() == "--interactive") doInteraktiv = true;
				if(arg.ToLower() == "--help" || arg == "-?" || arg == "/?" || arg == "?") {
					MessageBox.Show("Verfügbare Parameter:\n--archive\t\tArchiviert und bereinigt automatisch\n--log <datei>\tAngabe einer Logdatei\n--interactive Nur in Verbindung mit --archive,\n\t\tlässt Prozess langsamer laufen");
				}
				// Takes the next argument as the log path and skips it; a trailing --log with
				// nothing after it is ignored.
				if(arg.ToLower() == "--log" && i+1 < argv.Length) {
					doLog = true;
					i++;
					logFileName = argv[i];
				}
			}
			// Lade die Konfigurationsdatei
			string bDir;
			try {
				bDir = System.Environment.GetCommandLineArgs()[0];
				// For "C:\tools\qArchiver.exe" this yields "C:\tools", so the config is
				// "C:\tools\qArchiver.cfg"; without a directory separator the current directory is used.
				if(bDir.LastIndexOf(Path.DirectorySeparatorChar) > 0) {
					bDir = bDir.Substring(0,bDir.LastIndexOf(Path.DirectorySeparatorChar));
				} else {
					bDir = ".";
				}
				LoadFromFile(bDir+Path.DirectorySeparatorChar+"qArchiver.cfg");
			} catch(Exception e) {
				MessageBox.Show("Ungültige Konfiguration!" + e.Message);
				// Deferred like the close after --archive: a form closed in its constructor can't be run.
				closeTimer.Enabled = true;
				return;
			}
			
			archivDirs = new ArrayList();

			if(getKeyValue("global","archivedir") != null) {
				archivDir = getKeyValue("global","archivedir");
			}
			// A missing delArchiveAfter key gives null, which Convert.ToInt16 turns into 0.
			purgeDays = Convert.ToInt16(getKeyValue("global","delArchiveAfter"));


			// Any exception from the scan is treated as a missing archive folder, and the form
			// stays open with an empty list.
			try {
				getView();
			} catch {
				MessageBox.Show("Archivierungsverzeichnis konnte nicht gefunden werden!");
				writeLogLine("Abbruch: Archivierungsorder konnte nicht gefunden werden.");
				return;
			}
	 	
			// In archive mode the dialog runs modally inside the constructor, and the main window
			// closes on the first timer tick once Application.Run starts.
			if(doArchiv) { 
				doArchiv AC = new doArchiv(iniArray,doLog, logFileName,doInteraktiv);
				AC.ShowDialog();
				closeTimer.Enabled = true;
				return;
			}

			writeLogLine("Startet");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) 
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
			this.archivView = new System.Windows.Forms.ListView();
			this.hdrArchivId = new System.Windows.Forms.ColumnHeader();
			this.hdrArchivname = new System.Windows.Forms.ColumnHeader();
			this.btnRestore = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.closeTimer = new System.Windows.Forms.Timer(this.components);
			this.hdrDokumente = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// archivView
			// 
			this.archivView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.hdrArchivId,
																						 this.hdrArchivname,
																						 this.hdrDokumente});
			this.archivView.FullRowSelect = true;
			this.archivView.GridLines = true;
			this.archivView.Location = new System.Drawing.Point(0, 0);
			this.archivView.MultiSelect = false;
			this.archivView.Name = "archivView";
			this.archivView.Size = new System.Drawing.Size(536, 224);
			this.archivView.TabIndex = 0;
			this.archivView.View = System.Windows.Forms.View.Details;
			// 
			// hdrArchivId
			// 
			this.hdrArchivId.Text = "Archiv-ID";
			// 
			// hdrArchivname
			// 
			this.hdrArchivname.Text = "Archivname";
			this.hdrArchivname.Width = 351;
			// 
			// btnRestore
			// 
			this.btnRestore.Location = new System.Drawing.Point(552, 168);
			this.btnRestore.Name = "btnRestore";
			this.btnRestore.Size = new System.Drawing.Size(216, 23);
			this.btnRestore.TabIndex = 1;
			this.btnRestore.Text = "Archiv wiederherstellen";
			this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(552, 192);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(216, 23);
			this.btnDelete.TabIndex = 2;
			this.btnDelete.Text = "Archiv löschen";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// closeTimer
			// 
			this.closeTimer.Interval = 10;
			this.closeTimer.Tick += new System.EventHandler(this.closeTimer_Tick);
			// 
			// hdrDokumente
			// 
			this.hdrDokumente.Text = "Dokumente";
			this.hdrDokumente.Width = 91;
			// 
			// qArchiver
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(776, 228);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnRestore);
			this.Controls.Add(this.archivView);
			this.Name = "qArchiver";
			this.Text = "qArchiver";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			Application.Run(new qArchiver());
		}
		
		private void closeTimer_Tick(object sender, System.EventArgs e) {
			Close();
		}

		/// <summary>
		/// Two passes. First it collects folders holding "*.ctrl" matches. Then, for each one, it
		/// counts "*.prn" files with a recursive search and lists only folders whose count is above
		/// zero.
		/// </summary>
		private void getView() {
			archivDirs.Clear();
			writeLogLine("Suche Archivordner...");
			dirSearch = new DirSearcher(archivDir);
			dirSearch.Extensions = "*.ctrl";
			dirSearch.SearchDirs(false);
			foreach(DirectoryInfo archivDir in dirSearch.Dirs) {
				if(!archivDirs.Contains(archivDir.FullName)) {
					archivDirs.Add(archivDir.FullName);
					writeLogLine("Archivverzeichnis gefunden: " + archivDir.FullName);
				}
			}

			string name;

			// The ID grows for every folder, even skipped ones. For example, if the second of
			// three folders has no .prn files, the list shows IDs 1 and 3.
			int i=0;
			archivView.Items.Clear();
			writeLogLine("Suche Elemente im Archiv...");
			foreach(string dir in archivDirs) {
				i++;
				name = dir.Substring(dir.LastIndexOf(Path.DirectorySeparatorChar) +1);
				
				ListViewItem li = new ListViewItem();
				li.Text = Convert.ToString(i);
				li.SubItems.Add(name);
				
				// Here archivDir is the field again, so the count looks at archivDir plus the
				// folder's last path segment and assumes every found folder sits directly under
				// the root.
				dirSearch.SourceDirectory = archivDir + Path.DirectorySeparatorChar + name;
				dirSearch.Extensions = "*.prn";
				
				dirSearch.SearchFiles(true);
				int number = dirSearch.Files.Count;
				li.SubItems.Add(number.ToString());

				if(number > 0) {
					writeLogLine("Archivordner gefunden: " + li);
					archivView.Items.Add(li);
				}
			}

			archivView.Update();
			writeLogLine("Alle Suchen durchgeführt.");
		}

		/// <summary>
		/// Appends one CRLF-terminated line, creating the file if needed.
		/// </summary>
		private void addToHash(string hashFile,string lineToAdd) {
			StreamWriter hashWr = new StreamWriter(hashFile,true);

			hashWr.Write(lineToAdd + "\r\n");
			hashWr.Close();
		}

		/// <summary>
		/// Each entry in the selected archive needs a companion "&lt;name without last
		/// extension&gt;.archivInfo" whose first line is the folder to move it back to. Opening
		/// that companion happens outside the try blocks, so a missing one ends the handler.
		/// </summary>
		private void btnRestore_Click(object sender, System.EventArgs e) {
			if(archivView.SelectedItems.Count == 0) {
				MessageBox.Show("Kein Archiv ausgewählt.");
				return ;
			}
			string selName = archivView.SelectedItems[0].SubItems[1].Text;
			DirSearcher ds = new DirSearcher();
			ds.SourceDirectory = archivDir + Path.DirectorySeparatorChar + selName;
			ds.SearchDirs(false);
			ds.SearchFiles(false);
			int errorNo = 0;
			foreach(FileInfo file in ds.Files) {
				// Info files are metadata, not restorable entries; "report.prn" is paired with
				// "report.archivInfo".
				if(file.Name.EndsWith(".archivInfo")) continue;
				string noExt = file.Name.Substring(0,file.Name.LastIndexOf("."));

				FileStream sr = new FileStream(
					archivDir + Path.DirectorySeparatorChar + selName + Path.DirectorySeparatorChar + noExt + ".archivInfo", 
					FileMode.Open);

				string targetDir = readLine(sr);
				// The remaining two lines of the info file are read and not used.
				readLine(sr);
				readLine(sr);

				sr.Close();

				try {
					File.Move(file.FullName,targetDir + Path.DirectorySeparatorChar + file.Name);
					writeLogLine("Wiederhergestellt: " + file.FullName);
				} catch {
					writeLogLine("Fehler beim wiederherstellen: " + file.FullName);
					errorNo++;
				}

			}

			// Folders are paired the same way: "job.d" looks up "job.archivInfo". A name without a
			// dot makes Substring throw.
			foreach(DirectoryInfo subDir in ds.Dirs) {
				string noExt = subDir.Name.Substring(0,subDir.Name.LastIndexOf("."));

				FileStream sr = new FileStream(
					archivDir + Path.DirectorySeparatorChar + selName + Path.DirectorySeparatorChar + noExt + ".archivInfo", 
					FileMode.Open);

				string targetDir = readLine(sr);

				sr.Close();

				try {
					Directory.Move(subDir.FullName,targetDir + Path.DirectorySeparatorChar + subDir.Name);
					writeLogLine("Wiederhergestellt: " + subDir.FullName);
				} catch {
					// A failed folder move also shows a message, while a failed file move is only
					// logged.
					MessageBox.Show("Fehler beim wiederherstellen des Archivs!");
					errorNo++;
					writeLogLine("Fehler beim wiederherstellen: " + subDir.FullName);
				}
			}

			getView();

			// Info files are deleted only when every move succeeded. After any failure they stay,
			// so the remaining entries still have their targets.
			if(errorNo == 0) {
				MessageBox.Show("Erfolgreich wiederhergestellt");
				writeLogLine("Wiederherstellung erfolgreich");

				// The result lists from the restore pass are emptied before the info-file search.
				ds.SourceDirectory = archivDir + Path.DirectorySeparatorChar + selName;
				ds.Files.Clear();
				ds.Dirs.Clear();
				ds.Extensions = "*.archivInfo";
				ds.SearchFiles(false);
				foreach(FileInfo aiFile in ds.Files) {
					string noExt = aiFile.Name.Substring(0,aiFile.Name.LastIndexOf("."));
					File.Delete(archivDir + Path.DirectorySeparatorChar + selName + Path.DirectorySeparatorChar + noExt + ".archivInfo");
				}
			} else {
				MessageBox.Show("Es sind Fehler aufgetreten!");
				writeLogLine("Beim wiederherstellen sind " + errorNo.ToString() + " Fehler aufgetreten!");
			}
		}

		/// <summary>
		/// Deletes the selected archive folder recursively after a Yes/No confirmation. A failure
		/// is only logged, and the list is refreshed either way.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e) {
			if(archivView.SelectedItems.Count == 0) {
				MessageBox.Show("Kein Archiv ausgewählt.");
				return ;
			}
			string selName = archivView.SelectedItems[0].SubItems[1].Text;

			if(DialogResult.Yes != MessageBox.Show("Archiv wird unwiederruflich gelöscht. Fortfahren?", "ACHTUNG", MessageBoxButtons.YesNo)) {
				MessageBox.Show("Abgebrochen.");
				return;
			}
			try {
				Directory.Delete(archivDir + Path.DirectorySeparatorChar + selName, true);
				MessageBox.Show("Archiv wurde gelöscht.", "Erfolgreich");
				writeLogLine("Löschen des Archives erfolgreich: " + archivDir + Path.DirectorySeparatorChar + selName);
			} catch {
				writeLogLine("Löschen des Archives nicht erfolgreich: " + archivDir + Path.DirectorySeparatorChar + selName);
			}
			getView();
			
		}
		
		/// <summary>
		/// Skips blank lines and lines starting with '#' or ';'. It stops at a line that is exactly
		/// "EOF" and keeps every other line unchanged in iniArray. It returns false after a message
		/// if the file cannot be opened.
		/// </summary>
		private bool LoadFromFile(string fileName)
		{
			TextReader singleFile = null;
			try {
				singleFile = new StreamReader(fileName, System.Text.Encoding.Default);
			} catch {
				MessageBox.Show("Konfigurationsdatei konnte nicht geöffnet werden!");
				return false;
			}
			string currentLine = singleFile.ReadLine();
			iniArray.Clear();

			while (currentLine != null)
			{
				if (currentLine.Trim() == "" || currentLine.StartsWith("#") || currentLine.StartsWith(";"))
				{
					currentLine = singleFile.ReadLine();
					continue;
				}
				else if (currentLine == "EOF")
					break;
				else 
				{
					iniArray.Add(currentLine);

					// The section name is parsed here only as a check; a header without ']' makes
					// Substring throw.
					if (currentLine.StartsWith("["))
					{
						string sektion = currentLine.Trim().Substring(1,currentLine.Trim().IndexOf("]")-1);
						currentLine = singleFile.ReadLine();
						continue;
					} 
					else 
					{
						// A line without '=' throws here. The constructor catches this as an
						// invalid configuration and closes the window.
						string cKey = currentLine.Split('=')[0].ToLower();
						string cValue = currentLine.Split('=')[1];
						currentLine = singleFile.ReadLine();
						continue;
					}
				}
			}
			singleFile.Close();
			return true;
		}
	
		/// <summary>
		/// Lines before any header belong to "global". It returns the first match, comparing
		/// section and key case-insensitively, and returns null if nothing matches.
		/// </summary>
		private string getKeyValue(string sektion, string key) {
			string currentSektion = "global";
			foreach(string tmp in iniArray)
			{
				if (tmp.StartsWith("["))
				{
					currentSektion = tmp.Trim().Substring(1,tmp.Trim().IndexOf("]")-1);
					continue;
				} 
				else 
				{
					// The key is not trimmed, so "archivedir = x" yields the key "archivedir " and
					// never matches. The value is only the text between the first and second '=',
					// with surrounding spaces kept.
					string cKey = tmp.Split('=')[0].ToLower();
					string cValue = tmp.Split('=')[1];

					if(currentSektion.ToLower() == sektion.ToLower() && cKey.ToLower() == key.ToLower()) {
						return cValue;
					}
				}
			}
			return null;
		}

	}
}
