/*
 * Runs a Windows Forms registration dialog that an installer starts with three arguments: a
 * language code, a reseller code and an optional registry name or XML prefill source. The
 * constructor reads those arguments, loads a per-language text file that relabels controls and
 * fills the lists, and picks a server host for the reseller. The user either types an existing
 * serial, which checkSerial verifies against an MD5 of the serial's own first half, or fills in a
 * new-customer form and then waits in the modal registriereForm. sendData builds and sends the
 * registration request from the form fields. A valid or returned serial is written to the local
 * machine registry with exit code 3, and cancelling sets exit code 1.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Net ;
using System.Text ;
using System.Xml;
using Microsoft.Win32;

namespace RegPAM
{
	/// <summary>
	/// Zusammenfassung für Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Registration endpoint. It starts as a template containing ~HOST~, and the end of the
		/// constructor substitutes the reseller's host.
		/// </summary>
		public string regUrl;
		/// <summary>
		/// Reseller code from args[2]. It selects the host, the web code, the product name and
		/// which form fields are shown.
		/// </summary>
		public string reseller;

		/// <summary>
		/// Button captions for the two modes: okText for an existing serial and registerText for a
		/// new customer. The language file's btnOk line supplies both as "ok|register".
		/// </summary>
		string okText;
		string registerText;
		/// <summary>
		/// Registry subkey name taken from args[3]. Empty means saveSerial writes to its fixed
		/// default keys.
		/// </summary>
		string regName;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox grpNew;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.GroupBox grpExisting;
		public string sprache;
		private System.Windows.Forms.TextBox txUser;
		private System.Windows.Forms.TextBox txFirma;
		private System.Windows.Forms.TextBox txTitel;
		private System.Windows.Forms.TextBox txVorname;
		private System.Windows.Forms.TextBox txNachname;
		private System.Windows.Forms.TextBox txStrasse;
		private System.Windows.Forms.TextBox txTelefon;
		private System.Windows.Forms.CheckBox chkPrivat;
		private System.Windows.Forms.ComboBox txAnrede;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Label lbHead1;
		private System.Windows.Forms.Label lbHead2;
		private System.Windows.Forms.Label lbSerialHint;
		private System.Windows.Forms.Label lbSerial;
		private System.Windows.Forms.TextBox txSeriennummer;
		private System.Windows.Forms.RadioButton rdExist;
		private System.Windows.Forms.RadioButton rdNew;
		private System.Windows.Forms.Label lbUser;
		private System.Windows.Forms.Label lbFirma;
		private System.Windows.Forms.Label lbAnrede;
		private System.Windows.Forms.Label lbNachname;
		private System.Windows.Forms.Label lbVorname;
		private System.Windows.Forms.Label lbTitel;
		private System.Windows.Forms.Label lbTelefon;
		private System.Windows.Forms.Label lbLand;
		private System.Windows.Forms.Label lbStrasse;
		private System.Windows.Forms.TextBox txTelefax;
		private System.Windows.Forms.Label lbTelefax;
		private System.Windows.Forms.TextBox txMail;
		private System.Windows.Forms.Label lbMail;
		private System.Windows.Forms.TextBox txWww;
		private System.Windows.Forms.Button btnOpenAGB;
		private System.Windows.Forms.CheckBox chkAGB;
		private System.Windows.Forms.Timer closeTimer;
		private System.Windows.Forms.ComboBox txLand;
		/// <summary>
		/// resellerWeb is the reseller code sent to the server. It usually equals reseller but is
		/// remapped for some codes. host is the server name substituted into the URL templates.
		/// </summary>
		string 		resellerWeb ;
		string 		host ;
		private System.Windows.Forms.Label lbHinweis;
		private System.Windows.Forms.TextBox txPlz;
		private System.Windows.Forms.Label lbPlz;
		private System.Windows.Forms.TextBox txOrt;
		private System.Windows.Forms.Label lbOrt;
		/// <summary>
		/// Index 0 holds the success message that btnOk_Click shows after a new registration.
		/// </summary>
		ArrayList strTranslations;
		/// <summary>
		/// Progress dialog for new registrations. It is created here so translateAll can relabel
		/// it, and btnOk_Click recreates it after disposing it.
		/// </summary>
		registriereForm rf;
		string[] 	args;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// URL whose response body sendData sends as the client IP. It uses the same ~HOST~
		/// template as regUrl.
		/// </summary>
		string ipCheck;

		/// <summary>
		/// Error messages: German defaults unless the language file supplies errStr= lines.
		/// </summary>
		public ArrayList errStr;
		/// <summary>
		/// Stays empty until set elsewhere. After the progress dialog closes, btnOk_Click treats a
		/// non-empty value as a successful registration.
		/// </summary>
		public string serial ;
		public string normalRegUrl;
		private System.Windows.Forms.Label lbVertriebsnummer;
		private System.Windows.Forms.TextBox txVertriebsnummer;
		private System.Windows.Forms.Label lbLanguage;
		private System.Windows.Forms.ComboBox txLanguage;

		/// <summary>
		/// When false, checkEingabe does not require the language box. The constructor turns it off
		/// for the one reseller whose language is fixed to English.
		/// </summary>
		public bool languageNeeded = true;
		private System.Windows.Forms.TextBox txStrasse2;
		private System.Windows.Forms.Label lbStrasse2;
		private System.Windows.Forms.TextBox txtSteuer;
		private System.Windows.Forms.Label lbSteuer;
		private System.Windows.Forms.TextBox txCouponCode;
		private System.Windows.Forms.Label lbCouponCode;
		ArrayList objTranslations;

		/// <summary>
		/// Order matters here. Controls and the progress dialog must exist before translateAll
		/// relabels them, and host must be final before ~HOST~ is replaced at the end.
		/// </summary>
		public Form1()
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();

			ipCheck = "https://~HOST~/getIp.php";
			regUrl = "https://~HOST~/registerByClient.php";

			objTranslations = new ArrayList() ;
			strTranslations = new ArrayList();
			errStr = new ArrayList() ;
			serial = "";

			// These defaults remain when translateAll throws before clearing the lists, for
			// example when regPam_<lang>.txt cannot be opened.
			if (errStr.Count == 0)
			{
				errStr.Add("Fehler beim Registrieren!\nBitte benutzen Sie den unteren Knopf um zur Registrierungsseite zu gelangen. Dort können Sie sich manuell registrieren und kriegen dann die Seriennummer für die Installation per E-Mail zugeschickt.");
				errStr.Add("Benutzername ist nicht gefüllt. ");
				errStr.Add("Benutzername ist ungültig.\nBitte benutzen Sie nur die Zeichen a-z, A-Z und 0-9!");
				errStr.Add("Benutzername ist schon vergeben.\nBitte wählen Sie einen anderen Benutzernamen!");
				errStr.Add("Das Feld \"Firma\" ist ungültig.");
				errStr.Add("Das Feld \"Anrede\" ist ungültig.");
				errStr.Add("Das Feld \"Name\" ist ungültig.");
				errStr.Add("Das Feld \"Vorname\" ist ungültig.");
				errStr.Add("Die Adresse darf nicht leer sein!");
				errStr.Add("Die Postleitzahl darf nicht leer sein!");
				errStr.Add("Der Ort darf nicht leer sein!");
				errStr.Add("Das Land muss angegeben werden!");
				errStr.Add("Die Telefonnummer muss angegeben werden!");

				errStr.Add("Diese E-Mail Adresse ist bereits bei uns Registriert.");
				errStr.Add("Das E-Mail Feld ist ungültig.");
				errStr.Add("Sie haben den AGB´s nicht zugestimmt.");

				errStr.Add("Die Vertriebsreferenz ist nicht korrekt.");

			}


			if (strTranslations.Count == 0)
			{
				strTranslations.Add("Registrierung erfolgreich! Sie kriegen in kürze eine E-Mails mit allen Daten. Der Installationsprozess wird fortgesetzt.");
			
			}
			
			rf = new registriereForm(this);

			registerText = "Registrieren" ;
			okText = "Ok";

			// GetCommandLineArgs puts the executable path at index 0. So index 1 is the language,
			// index 2 the reseller, and index 3 onward the registry name or XML source.
			args = Environment.GetCommandLineArgs();

			// regName becomes empty when the argument contains a colon or names an existing file,
			// so such an argument never becomes a key name. A missing args[3] throws, and the
			// catch also leaves it empty.
			try{
				regName = args[3];
				if (regName.IndexOf(':') >= 0)
				{
					regName = "";
				}
			
				else if (File.Exists(regName))
				{
					regName = "";
				}
				else if (File.Exists("\\"))
				{					
					regName = "";
				}
				else if (File.Exists("."))
				{					
					regName = "";
				}

			}
			catch
			{
				regName = "";
			}

			// With no reseller argument the message box blocks first. The 10 ms timer then closes
			// the form as soon as the message loop runs. reseller and sprache stay null in this
			// case.
			if (args.Length <= 2)
			{
				MessageBox.Show("Kann nur vom Installer aus gestartet werden!");
				closeTimer.Enabled = true;
			}
			else
			{
				reseller = args[2];
				//Language
				try{
					// On failure the form shows the error and writes its current texts to a file
					// named dump, in the language-file format. That output can serve as a starting
					// point for a new language file.
					translateAll();
				}
				catch (Exception e)
				{
			
					MessageBox.Show("Fehler beim Laden von Sprachdatei für " + args[1] + "\n" + e.Message);
					dumpTranslation(Controls);
				}

			}

			// host defaults to the first server, and resellerWeb defaults to the reseller code.
			// The checks below override both for specific codes.
			resellerWeb = reseller;
			host = "registration-a.example";

			if (reseller == "evlaro")
				host = "registration-b.example";

			if (reseller == "webpost")
				host = "registration-c.example";

			if (reseller == "normefen")
				resellerWeb = "dravazo";

			if (reseller == "webpost")
				resellerWeb = "fpuk";

			if (reseller == "dpcom")
				resellerWeb = "dp";

			if (reseller == "sagede")
				resellerWeb = "sagede";

			//Solved #165457
			if (reseller == "webpost_be") {
				this.txTitel.Visible = false;
				this.lbTitel.Visible = false;
				resellerWeb = "fpbe";
			}

			// The manual registration page address. It is built after every resellerWeb remap so
			// it carries the final code.
			normalRegUrl = "http://" + host + "/registrieren.php?res=" + resellerWeb;

			// Checking rdNew raises CheckedChanged, which shows the new-customer group and
			// switches the button caption to registerText.
			if (reseller == "sagede")
			{
				rdNew.Checked = true;
				this.rdExist.Visible = true;
			}

			// For this reseller, city and postal code trade places and the language is fixed to
			// English with its box hidden. If no "English" item was loaded, IndexOf returns -1,
			// which clears the selection, so Text is also set directly.
			if (reseller == "webpost")
			{
				languageNeeded = false;
				swapComponents(lbOrt, lbPlz);
				swapComponents(txOrt, txPlz);
				
				int ix = this.txLanguage.Items.IndexOf("English");
				this.txLand.SelectedIndex = txLand.Items.IndexOf("United Kingdom");
				this.txLanguage.SelectedIndex = ix;
				this.txLanguage.Text = "English";
				this.txLanguage.Visible = false;
				this.lbLanguage.Visible = false;
			}

			// French overrides for the progress dialog. They are applied after translateAll, so
			// they take precedence over the file's texts.
			if (this.sprache == "fr"){
				this.rf.Text = "Enregistrement";
				this.rf.rf_lbStatus.Text = "Veuillez attendre svp.";
			}

			// The tax field is only shown for one reseller. There it starts with a placeholder
			// that eingabe_Changed, checkEingabe and txtSteuer_Enter recognise by its exact text.
			if (this.reseller != "webpost_it") {
				this.lbSteuer.Visible = false;
				this.txtSteuer.Visible = false;
			}
			else {
				this.txtSteuer.Text = "please enter VAT number here";
			}
			
			regUrl = regUrl.Replace( "~HOST~", host );
			ipCheck = ipCheck.Replace( "~HOST~", host );
		}

		private void translateAll()
		{
			sprache = args[1];
			reseller = args[2];
			StreamReader tFile = new StreamReader("regPam_" + sprache + ".txt");

			this.Text = tFile.ReadLine();
			rf.Text = tFile.ReadLine();
	
			strTranslations.Clear();
			errStr.Clear();

			string textLine;
			string[] varValue;
				
			// Each line first has %product% replaced by the reseller's product name. For resellers
			// not listed, the placeholder text stays.
			while (true)
			{
				textLine = tFile.ReadLine() ;
				if (textLine == null) break ;
			
				if (reseller == "evlaro")
					textLine = textLine.Replace("%product%", "Print&&Mail");

				if (reseller == "webpost_at")
					textLine = textLine.Replace("%product%", "Webpost");

				if (reseller == "normefen")
					textLine = textLine.Replace("%product%", "DravaZo");

				if (reseller == "sagede")
					textLine = textLine.Replace("%product%", "DravaZo");

				if (reseller == "webpost")
					textLine = textLine.Replace("%product%", "Webpost");

				if (reseller == "webpost_us")
					textLine = textLine.Replace("%product%", "Webpost");

				if (reseller == "brief24")
					textLine = textLine.Replace("%product%", "DravaZo");

				if (reseller == "dpcom")
					textLine = textLine.Replace("%product%", "Beispielversand");
				
				if (reseller == "webpost_be")
					textLine = textLine.Replace("%product%", "Webpost");

				if (reseller == "webpost_it")
					textLine = textLine.Replace("%product%", "Webpost");

				if (reseller == "webtobrief")
					textLine = textLine.Replace("%product%", "WebToBrief");

				// Only the text between the first and second '=' is kept, so a value containing
				// '=' is cut off. A literal backslash-n becomes a real newline.
				if (textLine.StartsWith("strTranslations="))
				{
					strTranslations.Add(textLine.Split('=')[1].Replace("\\n", "\n"));

				}
				else if ( textLine.StartsWith("errStr=") ) {
					errStr.Add(textLine.Split('=')[1].Replace("\\n", "\n"));
				}
				else if (textLine.StartsWith("Land="))
				{
					// Land, Anrede and Sprache lines each append one item to their combo box, in
					// file order.
					txLand.Items.Add(textLine.Split('=')[1]);
				}
				else if (textLine.StartsWith("Anrede="))
				{
					txAnrede.Items.Add(textLine.Split('=')[1]);
				}

				else if (textLine.StartsWith("Sprache=")) {
					txLanguage.Items.Add(textLine.Split('=')[1]);
				}
				else
				{

					// Lines without '=' are skipped. The btnOk value must contain '|', otherwise
					// indexing [1] throws and ends the load. Any other key is treated as a control
					// name and searched at every depth of both forms.
					varValue = textLine.Split('=');
					if (varValue.Length < 2) continue;
					varValue[1] = varValue[1].Replace("\\n", "\n");
					if (varValue[0] == "btnOk")
					{
						okText = varValue[1].Split('|')[0];
						registerText = varValue[1].Split('|')[1];
						btnOk.Text = okText;
					}
					else
					{
						doTranslationStep(Controls, varValue);
						doTranslationStep(rf.Controls, varValue);
					}
				}
			}

			// Sorting happens after all Land= items are loaded, so their order in the file does
			// not matter.
			txLand.Sorted = true;
			
			tFile.Close();

			// Vorausfüllen der Felder

			try
			{
				// Arguments from index 3 onward are joined with spaces to rebuild a source split
				// by the shell. For example, "C:\My" and "Data.xml" become "C:\My Data.xml".
				// Setting XmlResolver to null stops external resources from being resolved.
				string str = "";
				for (int i = 3; i < args.Length; ++i)
				{
					str += args[i] + " ";
				}

				str = str.Trim();

				XmlTextReader xtr = new XmlTextReader(str);
				xtr.XmlResolver = null;
				// The first Read is consumed before the loop. Each text node then goes to the
				// field named by the most recent start element, so <zip>12345</zip> fills txPlz.
				// Unknown elements are ignored.
				xtr.Read();
				string actElement = "";
				while (xtr.Read())
				{
					if (xtr.NodeType == XmlNodeType.Element)
					{
						actElement = xtr.Name;
					}
					if (xtr.NodeType == XmlNodeType.Text)
					{
						string contenStr = xtr.Value;
						if (actElement == "username")
							txUser.Text = contenStr;
						if (actElement == "firma")
							txFirma.Text = contenStr;
						if (actElement == "anrede")
							txAnrede.Text = contenStr;
						if (actElement == "title")
							txTitel.Text = contenStr;
						if (actElement == "name")
							txNachname.Text = contenStr;
						if (actElement == "forename")
							txVorname.Text = contenStr;
						if (actElement == "address")
							txStrasse.Text = contenStr;
						if (actElement == "city")
							txOrt.Text = contenStr;
						if (actElement == "zip")
							txPlz.Text = contenStr;
						if (actElement == "country")
							txLand.Text = contenStr;
						if (actElement == "telephone")
							txTelefon.Text = contenStr;
						if (actElement == "telefax")
							txTelefax.Text = contenStr;
						if (actElement == "email")
							txMail.Text = contenStr;						
						if (actElement == "organisationWww")
							txWww.Text = contenStr;
						if (actElement == "sprache" )
							txLanguage.Text = contenStr;
                        if (actElement == "couponCode")
                            txCouponCode.Text = contenStr;
						
					}
				}
			}
			catch
			{
				// A missing or unparsable source ends up here. The fields keep what was loaded so
				// far, and only a console line is written.
				Console.WriteLine("Kein dritter Parameter angegeben!");
			}
		}
		
		/// <summary>
		/// Writes the current texts in the format translateAll reads: both titles, both message
		/// lists, name=text pairs for every control, then the list items. Nested controls are
		/// written before their container.
		/// </summary>
		private void dumpTranslation(Control.ControlCollection cc)
		{
			StreamWriter sw = new StreamWriter("dump", false);

			sw.WriteLine(this.Text);
			sw.WriteLine(rf.Text);
			
			foreach (string s in this.errStr)
			{
				sw.WriteLine("errStr=" + s.Replace("\n", "\\n"));
			}
			foreach (string s in this.strTranslations)
			{
				sw.WriteLine("strTranslations=" + s.Replace("\n", "\\n"));
			}
			foreach (Control con in cc)
			{
				if (con.Controls.Count > 0)
				{
					dumpTranslationStep(sw, con.Controls);
				}
				// btnOk is written as "ok|register" so that translateAll's split on '|' finds both
				// captions.
				if (con.Name == "btnOk")
					sw.WriteLine("btnOk=" + okText.Replace("\n", "\\n") + "|" + registerText.Replace("\n", "\\n"));
				else
					sw.WriteLine(con.Name + "=" + con.Text.Replace("\n", "\\n"));
			}
			foreach (Control con in rf.Controls)
			{
				if (con.Controls.Count > 0)
				{
					dumpTranslationStep(sw, con.Controls);
				}
				if (con.Name == "btnOk")
					sw.WriteLine("btnOk=" + okText.Replace("\n", "\\n") + "|" + registerText.Replace("\n", "\\n"));
				else
					sw.WriteLine(con.Name + "=" + con.Text.Replace("\n", "\\n"));
			}

			foreach (string s in this.txLand.Items)
			{
				sw.WriteLine("Land=" + s);
			}
			foreach (string s in this.txAnrede.Items)
			{
				sw.WriteLine("Anrede=" + s);
			}
			foreach (string s in this.txLanguage.Items)
			{
				sw.WriteLine("Sprache=" + s);
			}
			sw.Close();

		}
		/// <summary>
		/// Recursive helper for the controls inside containers, using the same line format.
		/// </summary>
		private void dumpTranslationStep(StreamWriter sw, Control.ControlCollection cc)
		{
			foreach (Control con in cc)
			{
				if (con.Controls.Count > 0)
				{
					dumpTranslationStep(sw, con.Controls);
				}
				if (con.Name == "btnOk")
					sw.WriteLine("btnOk=" + okText + "|" + registerText);
				else
					sw.WriteLine(con.Name + "=" + con.Text.Replace("\n", "\\n"));
			}
		}
		/// <summary>
		/// Depth-first walk of the control tree. Every control whose Name equals the key receives
		/// the value, and Invalidate forces a repaint with the new text.
		/// </summary>
		private void doTranslationStep(Control.ControlCollection cc, string[] varValue)
		{
			foreach (Control con in cc)
			{
				if (con.Controls.Count > 0)
				{
					doTranslationStep(con.Controls, varValue);
				}
				if (con.Name == varValue[0])
				{
					con.Text = varValue[1];
					con.Invalidate();
				}
			}
		}
		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lbHead1 = new System.Windows.Forms.Label();
			this.lbHead2 = new System.Windows.Forms.Label();
			this.lbSerialHint = new System.Windows.Forms.Label();
			this.grpExisting = new System.Windows.Forms.GroupBox();
			this.txSeriennummer = new System.Windows.Forms.TextBox();
			this.lbSerial = new System.Windows.Forms.Label();
			this.rdExist = new System.Windows.Forms.RadioButton();
			this.rdNew = new System.Windows.Forms.RadioButton();
			this.grpNew = new System.Windows.Forms.GroupBox();
			this.txCouponCode = new System.Windows.Forms.TextBox();
			this.lbCouponCode = new System.Windows.Forms.Label();
			this.txtSteuer = new System.Windows.Forms.TextBox();
			this.lbSteuer = new System.Windows.Forms.Label();
			this.txStrasse2 = new System.Windows.Forms.TextBox();
			this.lbStrasse2 = new System.Windows.Forms.Label();
			this.txLanguage = new System.Windows.Forms.ComboBox();
			this.lbLanguage = new System.Windows.Forms.Label();
			this.txVertriebsnummer = new System.Windows.Forms.TextBox();
			this.lbVertriebsnummer = new System.Windows.Forms.Label();
			this.txOrt = new System.Windows.Forms.TextBox();
			this.lbOrt = new System.Windows.Forms.Label();
			this.txPlz = new System.Windows.Forms.TextBox();
			this.lbPlz = new System.Windows.Forms.Label();
			this.lbHinweis = new System.Windows.Forms.Label();
			this.txLand = new System.Windows.Forms.ComboBox();
			this.chkAGB = new System.Windows.Forms.CheckBox();
			this.txWww = new System.Windows.Forms.TextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.txMail = new System.Windows.Forms.TextBox();
			this.lbMail = new System.Windows.Forms.Label();
			this.txTelefax = new System.Windows.Forms.TextBox();
			this.lbTelefax = new System.Windows.Forms.Label();
			this.txAnrede = new System.Windows.Forms.ComboBox();
			this.chkPrivat = new System.Windows.Forms.CheckBox();
			this.txTelefon = new System.Windows.Forms.TextBox();
			this.txStrasse = new System.Windows.Forms.TextBox();
			this.txNachname = new System.Windows.Forms.TextBox();
			this.txVorname = new System.Windows.Forms.TextBox();
			this.txTitel = new System.Windows.Forms.TextBox();
			this.txFirma = new System.Windows.Forms.TextBox();
			this.txUser = new System.Windows.Forms.TextBox();
			this.lbTelefon = new System.Windows.Forms.Label();
			this.lbLand = new System.Windows.Forms.Label();
			this.lbStrasse = new System.Windows.Forms.Label();
			this.lbNachname = new System.Windows.Forms.Label();
			this.lbVorname = new System.Windows.Forms.Label();
			this.lbTitel = new System.Windows.Forms.Label();
			this.lbAnrede = new System.Windows.Forms.Label();
			this.lbFirma = new System.Windows.Forms.Label();
			this.lbUser = new System.Windows.Forms.Label();
			this.btnOpenAGB = new System.Windows.Forms.Button();
			this.closeTimer = new System.Windows.Forms.Timer(this.components);
			this.panel1.SuspendLayout();
			this.grpExisting.SuspendLayout();
			this.grpNew.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.Enabled = false;
			this.btnOk.Location = new System.Drawing.Point(392, 443);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(136, 23);
			this.btnOk.TabIndex = 2;
			this.btnOk.Text = "Registrieren";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(311, 443);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Abbrechen";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.lbHead1);
			this.panel1.Controls.Add(this.lbHead2);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(565, 64);
			this.panel1.TabIndex = 2;
			// 
			// lbHead1
			// 
			this.lbHead1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbHead1.Location = new System.Drawing.Point(24, 8);
			this.lbHead1.Name = "lbHead1";
			this.lbHead1.Size = new System.Drawing.Size(100, 16);
			this.lbHead1.TabIndex = 3;
			this.lbHead1.Text = "Registrierung";
			// 
			// lbHead2
			// 
			this.lbHead2.Location = new System.Drawing.Point(40, 24);
			this.lbHead2.Name = "lbHead2";
			this.lbHead2.Size = new System.Drawing.Size(464, 32);
			this.lbHead2.TabIndex = 3;
			this.lbHead2.Text = "Bitte geben Sie die per E-Mail zugesandte Seriennummer ein die Ihnen bei der Regi" +
				"strierung zugeteilt wurde. ";
			// 
			// lbSerialHint
			// 
			this.lbSerialHint.Location = new System.Drawing.Point(88, 64);
			this.lbSerialHint.Name = "lbSerialHint";
			this.lbSerialHint.Size = new System.Drawing.Size(360, 32);
			this.lbSerialHint.TabIndex = 6;
			this.lbSerialHint.Text = "Um Eingabefehler zu vermeiden, markieren Sie die Seriennummer aus der E-Mail und " +
				"kopieren Sie diese in das Feld.";
			// 
			// grpExisting
			// 
			this.grpExisting.Controls.Add(this.txSeriennummer);
			this.grpExisting.Controls.Add(this.lbSerial);
			this.grpExisting.Controls.Add(this.lbSerialHint);
			this.grpExisting.Location = new System.Drawing.Point(8, 96);
			this.grpExisting.Name = "grpExisting";
			this.grpExisting.Size = new System.Drawing.Size(520, 248);
			this.grpExisting.TabIndex = 9;
			this.grpExisting.TabStop = false;
			this.grpExisting.Text = "Vorhandene Seriennummer";
			this.grpExisting.Enter += new System.EventHandler(this.grpExisting_Enter);
			// 
			// txSeriennummer
			// 
			this.txSeriennummer.Location = new System.Drawing.Point(88, 128);
			this.txSeriennummer.Name = "txSeriennummer";
			this.txSeriennummer.Size = new System.Drawing.Size(360, 20);
			this.txSeriennummer.TabIndex = 10;
			this.txSeriennummer.TextChanged += new System.EventHandler(this.txSeriennummer_TextChanged);
			this.txSeriennummer.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txSeriennummer_KeyPress);
			// 
			// lbSerial
			// 
			this.lbSerial.Location = new System.Drawing.Point(88, 104);
			this.lbSerial.Name = "lbSerial";
			this.lbSerial.Size = new System.Drawing.Size(360, 23);
			this.lbSerial.TabIndex = 9;
			this.lbSerial.Text = "Seriennummer:";
			this.lbSerial.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// rdExist
			// 
			this.rdExist.Checked = true;
			this.rdExist.Location = new System.Drawing.Point(232, 64);
			this.rdExist.Name = "rdExist";
			this.rdExist.Size = new System.Drawing.Size(296, 32);
			this.rdExist.TabIndex = 10;
			this.rdExist.TabStop = true;
			this.rdExist.Text = "Bestehender Kunde (mit Seriennummer)";
			this.rdExist.CheckedChanged += new System.EventHandler(this.rdExist_CheckedChanged);
			// 
			// rdNew
			// 
			this.rdNew.Location = new System.Drawing.Point(16, 64);
			this.rdNew.Name = "rdNew";
			this.rdNew.Size = new System.Drawing.Size(208, 32);
			this.rdNew.TabIndex = 11;
			this.rdNew.Text = "Neuer Print&Mail - Kunde";
			this.rdNew.CheckedChanged += new System.EventHandler(this.rdExist_CheckedChanged);
			// 
			// grpNew
			// 
			this.grpNew.Controls.Add(this.txCouponCode);
			this.grpNew.Controls.Add(this.lbCouponCode);
			this.grpNew.Controls.Add(this.txtSteuer);
			this.grpNew.Controls.Add(this.lbSteuer);
			this.grpNew.Controls.Add(this.txStrasse2);
			this.grpNew.Controls.Add(this.lbStrasse2);
			this.grpNew.Controls.Add(this.txLanguage);
			this.grpNew.Controls.Add(this.lbLanguage);
			this.grpNew.Controls.Add(this.txVertriebsnummer);
			this.grpNew.Controls.Add(this.lbVertriebsnummer);
			this.grpNew.Controls.Add(this.txOrt);
			this.grpNew.Controls.Add(this.lbOrt);
			this.grpNew.Controls.Add(this.txPlz);
			this.grpNew.Controls.Add(this.lbPlz);
			this.grpNew.Controls.Add(this.lbHinweis);
			this.grpNew.Controls.Add(this.txLand);
			this.grpNew.Controls.Add(this.chkAGB);
			this.grpNew.Controls.Add(this.txWww);
			this.grpNew.Controls.Add(this.label17);
			this.grpNew.Controls.Add(this.txMail);
			this.grpNew.Controls.Add(this.lbMail);
			this.grpNew.Controls.Add(this.txTelefax);
			this.grpNew.Controls.Add(this.lbTelefax);
			this.grpNew.Controls.Add(this.txAnrede);
			this.grpNew.Controls.Add(this.chkPrivat);
			this.grpNew.Controls.Add(this.txTelefon);
			this.grpNew.Controls.Add(this.txStrasse);
			this.grpNew.Controls.Add(this.txNachname);
			this.grpNew.Controls.Add(this.txVorname);
			this.grpNew.Controls.Add(this.txTitel);
			this.grpNew.Controls.Add(this.txFirma);
			this.grpNew.Controls.Add(this.txUser);
			this.grpNew.Controls.Add(this.lbTelefon);
			this.grpNew.Controls.Add(this.lbLand);
			this.grpNew.Controls.Add(this.lbStrasse);
			this.grpNew.Controls.Add(this.lbNachname);
			this.grpNew.Controls.Add(this.lbVorname);
			this.grpNew.Controls.Add(this.lbTitel);
			this.grpNew.Controls.Add(this.lbAnrede);
			this.grpNew.Controls.Add(this.lbFirma);
			this.grpNew.Controls.Add(this.lbUser);
			this.grpNew.Location = new System.Drawing.Point(8, 96);
			this.grpNew.Name = "grpNew";
			this.grpNew.Size = new System.Drawing.Size(537, 330);
			this.grpNew.TabIndex = 12;
			this.grpNew.TabStop = false;
			this.grpNew.Text = "Neuen Print&Mail Benutzer anlegen (benötigt Internetverbindung)";
			this.grpNew.Visible = false;
			this.grpNew.Enter += new System.EventHandler(this.grpNew_Enter);
			// 
			// txCouponCode
			// 
			this.txCouponCode.Location = new System.Drawing.Point(360, 238);
			this.txCouponCode.Name = "txCouponCode";
			this.txCouponCode.Size = new System.Drawing.Size(160, 20);
			this.txCouponCode.TabIndex = 43;
			this.txCouponCode.Text = "";
			// 
			// lbCouponCode
			// 
			this.lbCouponCode.Location = new System.Drawing.Point(255, 236);
			this.lbCouponCode.Name = "lbCouponCode";
			this.lbCouponCode.Size = new System.Drawing.Size(105, 23);
			this.lbCouponCode.TabIndex = 44;
			this.lbCouponCode.Text = "Gutscheincode:";
			this.lbCouponCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtSteuer
			// 
			this.txtSteuer.Location = new System.Drawing.Point(360, 64);
			this.txtSteuer.Name = "txtSteuer";
			this.txtSteuer.Size = new System.Drawing.Size(160, 20);
			this.txtSteuer.TabIndex = 42;
			this.txtSteuer.Text = "";
			this.txtSteuer.Enter += new System.EventHandler(this.txtSteuer_Enter);
			// 
			// lbSteuer
			// 
			this.lbSteuer.Location = new System.Drawing.Point(248, 64);
			this.lbSteuer.Name = "lbSteuer";
			this.lbSteuer.Size = new System.Drawing.Size(104, 16);
			this.lbSteuer.TabIndex = 41;
			this.lbSteuer.Text = "*Steuernummer:";
			this.lbSteuer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txStrasse2
			// 
			this.txStrasse2.Location = new System.Drawing.Point(120, 160);
			this.txStrasse2.Name = "txStrasse2";
			this.txStrasse2.Size = new System.Drawing.Size(128, 20);
			this.txStrasse2.TabIndex = 39;
			this.txStrasse2.Text = "";
			// 
			// lbStrasse2
			// 
			this.lbStrasse2.Location = new System.Drawing.Point(8, 160);
			this.lbStrasse2.Name = "lbStrasse2";
			this.lbStrasse2.Size = new System.Drawing.Size(104, 16);
			this.lbStrasse2.TabIndex = 40;
			this.lbStrasse2.Text = "lbStrasse2:";
			this.lbStrasse2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txLanguage
			// 
			this.txLanguage.Location = new System.Drawing.Point(120, 232);
			this.txLanguage.Name = "txLanguage";
			this.txLanguage.Size = new System.Drawing.Size(128, 21);
			this.txLanguage.TabIndex = 38;
			this.txLanguage.TextChanged += new System.EventHandler(this.eingabe_Changed);
			this.txLanguage.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txLand_KeyPress);
			// 
			// lbLanguage
			// 
			this.lbLanguage.Location = new System.Drawing.Point(8, 232);
			this.lbLanguage.Name = "lbLanguage";
			this.lbLanguage.Size = new System.Drawing.Size(104, 16);
			this.lbLanguage.TabIndex = 37;
			this.lbLanguage.Text = "*Sprache:";
			this.lbLanguage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txVertriebsnummer
			// 
			this.txVertriebsnummer.Location = new System.Drawing.Point(360, 212);
			this.txVertriebsnummer.Name = "txVertriebsnummer";
			this.txVertriebsnummer.Size = new System.Drawing.Size(160, 20);
			this.txVertriebsnummer.TabIndex = 35;
			this.txVertriebsnummer.Text = "";
			this.txVertriebsnummer.TextChanged += new System.EventHandler(this.txVertriebsnummer_TextChanged);
			// 
			// lbVertriebsnummer
			// 
			this.lbVertriebsnummer.Location = new System.Drawing.Point(258, 211);
			this.lbVertriebsnummer.Name = "lbVertriebsnummer";
			this.lbVertriebsnummer.Size = new System.Drawing.Size(102, 23);
			this.lbVertriebsnummer.TabIndex = 34;
			this.lbVertriebsnummer.Text = "Vertriebsreferenz:";
			this.lbVertriebsnummer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txOrt
			// 
			this.txOrt.Location = new System.Drawing.Point(120, 208);
			this.txOrt.Name = "txOrt";
			this.txOrt.Size = new System.Drawing.Size(128, 20);
			this.txOrt.TabIndex = 7;
			this.txOrt.Text = "";
			this.txOrt.TextChanged += new System.EventHandler(this.eingabe_Changed);
			// 
			// lbOrt
			// 
			this.lbOrt.Location = new System.Drawing.Point(8, 208);
			this.lbOrt.Name = "lbOrt";
			this.lbOrt.Size = new System.Drawing.Size(104, 16);
			this.lbOrt.TabIndex = 33;
			this.lbOrt.Text = "*Ort:";
			this.lbOrt.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txPlz
			// 
			this.txPlz.Location = new System.Drawing.Point(120, 184);
			this.txPlz.Name = "txPlz";
			this.txPlz.Size = new System.Drawing.Size(128, 20);
			this.txPlz.TabIndex = 6;
			this.txPlz.Text = "";
			this.txPlz.TextChanged += new System.EventHandler(this.eingabe_Changed);
			// 
			// lbPlz
			// 
			this.lbPlz.Location = new System.Drawing.Point(8, 184);
			this.lbPlz.Name = "lbPlz";
			this.lbPlz.Size = new System.Drawing.Size(104, 16);
			this.lbPlz.TabIndex = 31;
			this.lbPlz.Text = "*Postleitzahl:";
			this.lbPlz.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbHinweis
			// 
			this.lbHinweis.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbHinweis.Location = new System.Drawing.Point(144, 263);
			this.lbHinweis.Name = "lbHinweis";
			this.lbHinweis.Size = new System.Drawing.Size(208, 23);
			this.lbHinweis.TabIndex = 30;
			this.lbHinweis.Text = "Mit * gekennzeichnete Felder sind Pflichtfelder. ";
			this.lbHinweis.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txLand
			// 
			this.txLand.Location = new System.Drawing.Point(360, 90);
			this.txLand.Name = "txLand";
			this.txLand.Size = new System.Drawing.Size(160, 21);
			this.txLand.TabIndex = 10;
			this.txLand.TextChanged += new System.EventHandler(this.eingabe_Changed);
			this.txLand.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txLand_KeyPress);
			// 
			// chkAGB
			// 
			this.chkAGB.Location = new System.Drawing.Point(16, 292);
			this.chkAGB.Name = "chkAGB";
			this.chkAGB.Size = new System.Drawing.Size(488, 32);
			this.chkAGB.TabIndex = 15;
			this.chkAGB.Text = "Ich habe die Informationen zur Registrierung und die AGB der Beispiel Software " +
				"GmbH gelesen und stimme diesen zu.";
			this.chkAGB.CheckedChanged += new System.EventHandler(this.eingabe_Changed);
			this.chkAGB.Click += new System.EventHandler(this.eingabe_Changed);
			// 
			// txWww
			// 
			this.txWww.Location = new System.Drawing.Point(360, 186);
			this.txWww.Name = "txWww";
			this.txWww.Size = new System.Drawing.Size(160, 20);
			this.txWww.TabIndex = 14;
			this.txWww.Text = "";
			// 
			// label17
			// 
			this.label17.Location = new System.Drawing.Point(256, 186);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(104, 16);
			this.label17.TabIndex = 26;
			this.label17.Text = "WWW:";
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txMail
			// 
			this.txMail.Location = new System.Drawing.Point(360, 162);
			this.txMail.Name = "txMail";
			this.txMail.Size = new System.Drawing.Size(160, 20);
			this.txMail.TabIndex = 13;
			this.txMail.Text = "";
			this.txMail.TextChanged += new System.EventHandler(this.eingabe_Changed);
			// 
			// lbMail
			// 
			this.lbMail.Location = new System.Drawing.Point(256, 162);
			this.lbMail.Name = "lbMail";
			this.lbMail.Size = new System.Drawing.Size(104, 16);
			this.lbMail.TabIndex = 24;
			this.lbMail.Text = "*E-Mail:";
			this.lbMail.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txTelefax
			// 
			this.txTelefax.Location = new System.Drawing.Point(360, 138);
			this.txTelefax.Name = "txTelefax";
			this.txTelefax.Size = new System.Drawing.Size(160, 20);
			this.txTelefax.TabIndex = 12;
			this.txTelefax.Text = "";
			this.txTelefax.TextChanged += new System.EventHandler(this.txTelefax_TextChanged);
			// 
			// lbTelefax
			// 
			this.lbTelefax.Location = new System.Drawing.Point(256, 138);
			this.lbTelefax.Name = "lbTelefax";
			this.lbTelefax.Size = new System.Drawing.Size(104, 16);
			this.lbTelefax.TabIndex = 20;
			this.lbTelefax.Text = "Telefax:";
			this.lbTelefax.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txAnrede
			// 
			this.txAnrede.Location = new System.Drawing.Point(120, 40);
			this.txAnrede.Name = "txAnrede";
			this.txAnrede.Size = new System.Drawing.Size(128, 21);
			this.txAnrede.TabIndex = 1;
			this.txAnrede.TextChanged += new System.EventHandler(this.eingabe_Changed);
			this.txAnrede.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txLand_KeyPress);
			// 
			// chkPrivat
			// 
			this.chkPrivat.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkPrivat.Location = new System.Drawing.Point(386, 40);
			this.chkPrivat.Name = "chkPrivat";
			this.chkPrivat.Size = new System.Drawing.Size(128, 16);
			this.chkPrivat.TabIndex = 9;
			this.chkPrivat.Text = "oder: Privat";
			this.chkPrivat.CheckedChanged += new System.EventHandler(this.eingabe_Changed);
			this.chkPrivat.Click += new System.EventHandler(this.eingabe_Changed);
			// 
			// txTelefon
			// 
			this.txTelefon.Location = new System.Drawing.Point(360, 114);
			this.txTelefon.Name = "txTelefon";
			this.txTelefon.Size = new System.Drawing.Size(160, 20);
			this.txTelefon.TabIndex = 11;
			this.txTelefon.Text = "";
			this.txTelefon.TextChanged += new System.EventHandler(this.eingabe_Changed);
			// 
			// txStrasse
			// 
			this.txStrasse.Location = new System.Drawing.Point(120, 136);
			this.txStrasse.Name = "txStrasse";
			this.txStrasse.Size = new System.Drawing.Size(128, 20);
			this.txStrasse.TabIndex = 5;
			this.txStrasse.Text = "";
			this.txStrasse.TextChanged += new System.EventHandler(this.eingabe_Changed);
			// 
			// txNachname
			// 
			this.txNachname.Location = new System.Drawing.Point(120, 112);
			this.txNachname.Name = "txNachname";
			this.txNachname.Size = new System.Drawing.Size(128, 20);
			this.txNachname.TabIndex = 4;
			this.txNachname.Text = "";
			this.txNachname.TextChanged += new System.EventHandler(this.eingabe_Changed);
			// 
			// txVorname
			// 
			this.txVorname.Location = new System.Drawing.Point(120, 88);
			this.txVorname.Name = "txVorname";
			this.txVorname.Size = new System.Drawing.Size(128, 20);
			this.txVorname.TabIndex = 3;
			this.txVorname.Text = "";
			this.txVorname.TextChanged += new System.EventHandler(this.eingabe_Changed);
			// 
			// txTitel
			// 
			this.txTitel.Location = new System.Drawing.Point(120, 64);
			this.txTitel.Name = "txTitel";
			this.txTitel.Size = new System.Drawing.Size(128, 20);
			this.txTitel.TabIndex = 2;
			this.txTitel.Text = "";
			// 
			// txFirma
			// 
			this.txFirma.Location = new System.Drawing.Point(360, 16);
			this.txFirma.Name = "txFirma";
			this.txFirma.Size = new System.Drawing.Size(160, 20);
			this.txFirma.TabIndex = 8;
			this.txFirma.Text = "";
			this.txFirma.TextChanged += new System.EventHandler(this.eingabe_Changed);
			// 
			// txUser
			// 
			this.txUser.Location = new System.Drawing.Point(120, 16);
			this.txUser.Name = "txUser";
			this.txUser.Size = new System.Drawing.Size(128, 20);
			this.txUser.TabIndex = 0;
			this.txUser.Text = "";
			this.txUser.TextChanged += new System.EventHandler(this.eingabe_Changed);
			// 
			// lbTelefon
			// 
			this.lbTelefon.Location = new System.Drawing.Point(256, 114);
			this.lbTelefon.Name = "lbTelefon";
			this.lbTelefon.Size = new System.Drawing.Size(104, 16);
			this.lbTelefon.TabIndex = 8;
			this.lbTelefon.Text = "*Telefon:";
			this.lbTelefon.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbLand
			// 
			this.lbLand.Location = new System.Drawing.Point(248, 90);
			this.lbLand.Name = "lbLand";
			this.lbLand.Size = new System.Drawing.Size(104, 16);
			this.lbLand.TabIndex = 7;
			this.lbLand.Text = "*Land:";
			this.lbLand.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbStrasse
			// 
			this.lbStrasse.Location = new System.Drawing.Point(8, 136);
			this.lbStrasse.Name = "lbStrasse";
			this.lbStrasse.Size = new System.Drawing.Size(104, 16);
			this.lbStrasse.TabIndex = 6;
			this.lbStrasse.Text = "*Strasse:";
			this.lbStrasse.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbNachname
			// 
			this.lbNachname.Location = new System.Drawing.Point(8, 112);
			this.lbNachname.Name = "lbNachname";
			this.lbNachname.Size = new System.Drawing.Size(104, 16);
			this.lbNachname.TabIndex = 5;
			this.lbNachname.Text = "*Nachname:";
			this.lbNachname.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbVorname
			// 
			this.lbVorname.Location = new System.Drawing.Point(8, 88);
			this.lbVorname.Name = "lbVorname";
			this.lbVorname.Size = new System.Drawing.Size(104, 16);
			this.lbVorname.TabIndex = 4;
			this.lbVorname.Text = "*Vorname:";
			this.lbVorname.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbTitel
			// 
			this.lbTitel.Location = new System.Drawing.Point(8, 56);
			this.lbTitel.Name = "lbTitel";
			this.lbTitel.Size = new System.Drawing.Size(104, 32);
			this.lbTitel.TabIndex = 3;
			this.lbTitel.Text = "Titel:";
			this.lbTitel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbAnrede
			// 
			this.lbAnrede.Location = new System.Drawing.Point(8, 40);
			this.lbAnrede.Name = "lbAnrede";
			this.lbAnrede.Size = new System.Drawing.Size(104, 16);
			this.lbAnrede.TabIndex = 2;
			this.lbAnrede.Text = "*Anrede:";
			this.lbAnrede.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbFirma
			// 
			this.lbFirma.Location = new System.Drawing.Point(256, 16);
			this.lbFirma.Name = "lbFirma";
			this.lbFirma.Size = new System.Drawing.Size(104, 16);
			this.lbFirma.TabIndex = 1;
			this.lbFirma.Text = "*Firma:";
			this.lbFirma.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbUser
			// 
			this.lbUser.Location = new System.Drawing.Point(8, 16);
			this.lbUser.Name = "lbUser";
			this.lbUser.Size = new System.Drawing.Size(104, 16);
			this.lbUser.TabIndex = 0;
			this.lbUser.Text = "*Benutzername:";
			this.lbUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnOpenAGB
			// 
			this.btnOpenAGB.Location = new System.Drawing.Point(12, 443);
			this.btnOpenAGB.Name = "btnOpenAGB";
			this.btnOpenAGB.Size = new System.Drawing.Size(290, 23);
			this.btnOpenAGB.TabIndex = 0;
			this.btnOpenAGB.Text = "AGB öffnen";
			this.btnOpenAGB.Click += new System.EventHandler(this.btnOpenAGB_Click);
			// 
			// closeTimer
			// 
			this.closeTimer.Interval = 10;
			this.closeTimer.Tick += new System.EventHandler(this.closeTimer_Tick);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(557, 478);
			this.Controls.Add(this.grpNew);
			this.Controls.Add(this.grpExisting);
			this.Controls.Add(this.rdNew);
			this.Controls.Add(this.rdExist);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnOpenAGB);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Setup - Registrierung";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.panel1.ResumeLayout(false);
			this.grpExisting.ResumeLayout(false);
			this.grpExisting.PerformLayout();
			this.grpNew.ResumeLayout(false);
			this.grpNew.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			
			// Windows Forms needs the STA thread. Because Main returns void, Environment.ExitCode
			// set by the button handlers becomes the process exit code.
			Application.Run(new Form1());
		
		}

		/// <summary>
		/// Builds the registration data from the form fields and returns the server's raw response
		/// text. The incoming postData argument is overwritten, and the data travels as the url's
		/// query string. Exceptions from GetResponse are not caught here and reach the caller.
		/// </summary>
		public string sendData(string url, string postData)
		{
			string 			ip;
			StreamWriter 	setFile = null ;

			try {
				WebClient 		wcClient = new WebClient();
				Stream 			sIp = wcClient.OpenRead(ipCheck );
				StreamReader 	srIp = new StreamReader(sIp);

				ip = srIp.ReadToEnd();
				srIp.Close();
			} 
			catch {
				ip = "0.0.0.0";
			}
			// call Userdataadministration
			
			postData = "ip=" + ip + "&username="+Uri.EscapeDataString(this.txUser.Text.Trim())+"&";
			// ReadOnly on the company box is the private-customer flag set by eingabe_Changed. In
			// that case the company text is forced to "Privat" before it is encoded.
			if (txFirma.ReadOnly)
			{
				postData += "keineFirma=1&";
				txFirma.Text = "Privat";
			}
			else 
			{
				postData += "keineFirma=0&";
			}
			postData += "firma=" + Uri.EscapeDataString(this.txFirma.Text)+"&";
			postData += "anrede=" + Uri.EscapeDataString(this.txAnrede.Text) +"&";
			postData += "title=" + Uri.EscapeDataString(this.txTitel.Text) + "&";
			postData += "forename=" + Uri.EscapeDataString(this.txVorname.Text) + "&";
			postData += "name=" + Uri.EscapeDataString(this.txNachname.Text) + "&";
			// Both address lines go into one field, separated by an encoded carriage return (%0d).
			postData += "address=" + Uri.EscapeDataString(this.txStrasse.Text) + "%0d" + Uri.EscapeDataString(this.txStrasse2.Text) + "&";
			postData += "zip=" + Uri.EscapeDataString(this.txPlz.Text) + "&";
			postData += "city=" + Uri.EscapeDataString(this.txOrt.Text) + "&";
			postData += "country=" + Uri.EscapeDataString(this.txLand.Text) + "&";
			postData += "telephone=" + Uri.EscapeDataString(this.txTelefon.Text) + "&";
			postData += "telefax=" + Uri.EscapeDataString(this.txTelefax.Text) + "&";
			postData += "email=" + Uri.EscapeDataString(this.txMail.Text) + "&";
			postData += "steuernummer=" + Uri.EscapeDataString(this.txtSteuer.Text) + "&";
			postData += "vertriebsreferenz=" + Uri.EscapeDataString(this.txVertriebsnummer.Text) + "&";
			postData += "organisationWWW=" + Uri.EscapeDataString(this.txWww.Text) + "&";
            postData += "couponCode=" + Uri.EscapeDataString(this.txCouponCode.Text) + "&";
			// Language names written in several languages map to a two-letter code; for example,
			// "Französisch" gives L=fr. A name that matches none adds no L parameter. An empty
			// language for the fixed-English reseller becomes "Englisch", which gives L=en.
			if (this.txLanguage.Text == "" && this.reseller == "webpost") 
				this.txLanguage.Text = "Englisch";

			if (this.txLanguage.Text == "German" || this.txLanguage.Text == "Deutsch" || this.txLanguage.Text == "Allemand" || this.txLanguage.Text == "Duits" ) {
					postData += "L=de&";
				}
			if (this.txLanguage.Text == "Italienisch" || this.txLanguage.Text == "Italian" || this.txLanguage.Text == "Italiaans" || this.txLanguage.Text == "Italien" || this.txLanguage.Text == "Italiano") {
					postData += "L=it&";
				}
			if (this.txLanguage.Text == "French" || this.txLanguage.Text == "Französisch" || this.txLanguage.Text == "Français" || this.txLanguage.Text == "Frans" || this.txLanguage.Text == "Francese" ) {
					postData += "L=fr&";
				}
			if (this.txLanguage.Text == "English" || this.txLanguage.Text == "Englisch" || this.txLanguage.Text == "Engels" || this.txLanguage.Text == "Anglais" ) {
					postData += "L=en&";
				}
			if (this.txLanguage.Text == "Nederlands") {
					postData += "L=be&";
				}
			if (chkAGB.Checked)
			{
				postData += "agbAkzeptiert=einverstanden&";
			}
			else
			{
				postData += "agbAkzeptiert=0&";
			}
			postData += "reseller=" + resellerWeb;
			
			postData += "&action=registrieren";
			// The request is sent as a GET with all data in the URL. ContentType is set, but no
			// request body is written.
			url += "?" + postData;
			postData = postData.Replace(" ", "%20" );
			HttpWebRequest wr = (HttpWebRequest)HttpWebRequest.Create(url);
			wr.AllowAutoRedirect = true;
			wr.AllowWriteStreamBuffering = false;
			// Only when the marker file C:\debug.inf exists are the default timeouts, and later
			// the response and URL, written to files on C:\.
			if (File.Exists(@"C:\debug.inf"))
			{
				setFile = new StreamWriter(@"C:\settings.txt", false);
				setFile.Write(wr.Timeout.ToString() + "\r\n");
				setFile.Write(wr.ReadWriteTimeout.ToString() + "\r\n");
				setFile.Close();	
			}
			// Sets a 10000 ms limit for the whole request and for each stream read or write.
			wr.ReadWriteTimeout = 10000;
			wr.Timeout = 10000;
			wr.ContentType = "application/x-www-form-urlencoded" ;
			
			HttpWebResponse resp = (HttpWebResponse)wr.GetResponse();
			StreamReader respStream = new StreamReader(resp.GetResponseStream());
			string respStr = respStream.ReadToEnd();
			respStream.Close();
			
			if (File.Exists(@"C:\debug.inf"))
			{
				setFile = new StreamWriter(@"C:\reponse.html", false);
				setFile.Write(respStr);
				setFile.Close();	
				
				setFile = new StreamWriter(@"C:\url.txt", false);
				setFile.Write(url);
				setFile.Close();
			}

			return (respStr);

		}

		/// <summary>
		/// Writes Serial under HKLM at the fixed parent key plus regName. Failures to create the
		/// keys are swallowed. The open and write that follow are outside any try, so their
		/// exceptions reach btnOk_Click.
		/// </summary>
		private void saveSerialInReg(string serialToSave, string regName)
		{
			try
			{
				Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\evlaro");
			}
			catch 
			{
			}
			try
			{
				Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\evlaro\"+regName);
			}
			catch 
			{
			}
			string regKey = @"Software\evlaro\" + regName;
			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKey, true);
			key.SetValue("Serial", serialToSave);
			key.Close();


		}
		/// <summary>
		/// Trims the serial and writes it under two fixed subkeys of one parent key. Each write has
		/// its own try, so one failure does not stop the other, and each failure shows a message.
		/// The serial is not upper-cased here.
		/// </summary>
		private void saveSerial(string serialToSave)
		{
			serialToSave=serialToSave.Trim();
			try
			{
				Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\evlaro");
			}
			catch 
			{
			}
			try
			{
				Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\evlaro\transfer");
			}
			catch 
			{
			}
			try
			{
				Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\evlaro\powerPort");
			}
			catch 
			{
			}
			try
			{
				string regKey = @"Software\evlaro\powerPort";
				RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKey, true);
				key.SetValue("Serial", serialToSave);
				key.Close();
			}
			catch 
			{
				MessageBox.Show("Error: Could not set up registry.");
			}

			try
			{
				string regKey = @"Software\evlaro\transfer";
				RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKey, true);
				key.SetValue("Serial", serialToSave);
				key.Close();
			}
			catch 
			{
				MessageBox.Show("Error: Could not set up registry.");
			}
		}

		/// <summary>
		/// In new-customer mode, the button is disabled while the modal progress dialog runs.
		/// Afterwards, a non-empty serial means success: exit code 3, save, show
		/// strTranslations[0], close. Otherwise the button is re-enabled for another try. The
		/// dialog is disposed every time and recreated on the next click.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			if (this.rdNew.Checked)
			{
				btnOk.Enabled = false;
				if (rf == null)
				{
					rf = new registriereForm(this);
				}

				if (this.sprache == "fr"){
					this.rf.rf_lbStatus.Text = "Veuillez attendre svp.";
					this.rf.Text = "Enregistrement";
					this.rf.btnExternUrl.Text = "Ouvrir la page d’enregistrement dans votre navigateur";
				}

				rf.doIt.Enabled = true;
				rf.Height = 112;

				
				rf.ShowDialog();

				rf.Close();

				if (serial != "")
				{
					Environment.ExitCode = 3;
					// An empty regName or one ending in "xml" goes to the default keys. A named
					// key receives the upper-cased serial.
					if (regName == "" || regName.EndsWith("xml"))
					{
						saveSerial(serial);
					}
					else
					{
						saveSerialInReg(serial.ToUpper(), regName);
					}
					MessageBox.Show((string)strTranslations[0]);
					
					this.Close();
				}
				else
				{
					btnOk.Enabled = true;
				}
				rf.Dispose();
				rf = null;
				return;
			}
			// For an existing customer the serial is verified again before saving. The saved text
			// is upper-cased, and any internal spaces are kept.
			if (checkSerial(this.txSeriennummer.Text))
			{
				Environment.ExitCode = 3;
				if (regName == "")
				{
					saveSerial(this.txSeriennummer.Text.ToUpper());
				}
				else
				{
					saveSerialInReg(this.txSeriennummer.Text.ToUpper(), regName);
				}
				this.Close();
				btnOk.Enabled = false;
			}
			else
			{
				btnOk.Enabled = false;

			}
		}

		/// <summary>
		/// Exit code 1 marks that the user cancelled.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Environment.ExitCode = 1;
			this.Close();
		}

		private void grpExisting_Enter(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Shared by both radio buttons, and the result depends only on rdExist. Switching to
		/// new-customer mode disables OK until eingabe_Changed validates the input.
		/// </summary>
		private void rdExist_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.rdExist.Checked)
			{
				grpExisting.Visible = true;
				grpNew.Visible = false;
				btnOk.Enabled = checkSerial(this.txSeriennummer.Text);
				btnOk.Text = okText;
				if (reseller == "sagede")
				{
					lbHead2.Text = "Bitte geben Sie die per E-Mail zugesandte Seriennummer ein die Ihnen bei der Registrierung zugeteilt wurde.";
				}
			}
			else
			{
				grpExisting.Visible = false;
				grpNew.Visible = true;
				btnOk.Enabled = false;
				btnOk.Text = registerText;
				if (reseller == "sagede")
				{
					lbHead2.Text = "Geben Sie zur Registrierung Ihre Anschrift und Kontaktdaten an.";
				}
			}
		}

		/// <summary>
		/// Opens Agb_&lt;language&gt;.pdf with the shell's default program. If sprache is null, the
		/// name becomes Agb_.pdf.
		/// </summary>
		private void btnOpenAGB_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("Agb_" + sprache + ".pdf"); 
		}

		
		private void txTelefax_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Only enabled when the program was started without enough arguments. It closes the form
		/// on the first tick.
		/// </summary>
		private void closeTimer_Tick(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Live validation: OK is enabled only while the text passes checkSerial.
		/// </summary>
		private void txSeriennummer_TextChanged(object sender, System.EventArgs e)
		{
			if (checkSerial(this.txSeriennummer.Text))
			{
				btnOk.Enabled = true;
			}
			else
			{
				btnOk.Enabled = false;

			}
		}

		private void txVertriebsnummer_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void grpNew_Enter(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Shared handler for most required fields and both checkboxes. It sets the company box
		/// read-only for private customers and revalidates the form. While the tax field still
		/// shows a placeholder, it switches between the VAT and fiscal-code placeholders to match
		/// the private flag.
		/// </summary>
		private void eingabe_Changed(object sender, System.EventArgs e)
		{
			if (this.chkPrivat.Checked)
			{
				this.txFirma.ReadOnly = true;
			}
			else
			{
				this.txFirma.ReadOnly = false;
			}
			btnOk.Enabled = checkEingabe();

			if (reseller == "webpost_it") {
				if (txtSteuer.Text == "please enter fiscal code number here" || txtSteuer.Text == "please enter VAT number here") {
					if (!chkPrivat.Checked)
						txtSteuer.Text = "please enter VAT number here";
					else 
						txtSteuer.Text = "please enter fiscal code number here";
				}
			}

		}
		/// <summary>
		/// Collects the required values and adds an empty string for each extra condition that
		/// fails, then returns false if any entry is blank after Trim. A private customer supplies
		/// a fixed "Privat" instead of the company. For one reseller, the tax field must not be a
		/// placeholder, and the postal code must parse as Int32: "00184" passes, "AB12" fails.
		/// </summary>
		private bool checkEingabe()
		{
			ArrayList arr = new ArrayList();
			arr.Add(this.txUser.Text);
			arr.Add(this.txVorname.Text);
			arr.Add(this.txNachname.Text);
			arr.Add(this.txAnrede.Text);
			arr.Add(this.txStrasse.Text);
			arr.Add(this.txPlz.Text);
			arr.Add(this.txOrt.Text);
			if (languageNeeded)
				arr.Add(this.txLanguage.Text);
			if (chkPrivat.Checked)
			{
				arr.Add("Privat");
			}
			else
			{
				arr.Add(this.txFirma.Text);
			}

			arr.Add(this.txLand.Text);
			arr.Add(this.txTelefon.Text);
			arr.Add(this.txMail.Text);

			if (reseller == "webpost_it") {
				if (txtSteuer.Text == "please enter fiscal code number here" || txtSteuer.Text == "please enter VAT number here")
					arr.Add("");

				else if (txtSteuer.Text == "")
					arr.Add("");

				try {

					Convert.ToInt32(txPlz.Text); 
				}
				catch (Exception) {
					arr.Add("");
				}

				}

			if (!chkAGB.Checked)
				arr.Add("");

			foreach (string str in arr)
			{
				if (str.Trim() == "")
				{
					return false;
				}
			}
			return true;


		}

		/// <summary>
		/// Wired to the country, salutation and language combo boxes. Marking every key press as
		/// handled blocks typing, so values come from the dropdown list or from code such as the
		/// XML prefill.
		/// </summary>
		private void txLand_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			e.Handled = true;
		}
		/// <summary>
		/// Removes spaces, upper-cases, and requires exactly 19 characters; the separators at
		/// indexes 4, 9 and 14 are never checked. Characters 0-3 and 5-8 are hashed, and hex digits
		/// 8-15 of that MD5 must equal characters 10-13 and 15-18. For example, "ab
		/// cd-EFGH-1234-5678" hashes "ABCDEFGH" and compares the digits with "12345678".
		/// </summary>
		private bool checkSerial(string Serial)
		{
			string str = "";
			int i = 0;
			string tempSer = "";
			for (i = 0; i < Serial.Length; i++)
			{
				if (Serial[i] != ' ')
				{

					tempSer += Serial[i].ToString().ToUpper();
				}
			}
			Serial = tempSer;

			if (tempSer.Length == 19)// 16 + "-"
			{
				for (i = 0; i < 4; i++)
				{
					str = str + tempSer[i];
				}
				for (i = 5; i < 9; i++)
				{
					str = str + tempSer[i];
				}
				
				string md5str = GetMD5OfString(str);
				str = "";
				
				for (i = 8; i < 16; i++)
				{
					str = str + md5str[i];
				}
				
				md5str = str;
				str="";
				for (i = 10; i < 14; i++)
				{
					str = str + tempSer[i];				
				}
				for (i = 15; i < 19; i++)
				{
					str = str + tempSer[i];				
				}

				md5str = md5str.ToUpper();
				str = str.ToUpper();
				
				if (md5str.Equals(str))
				{
					return true;
				}
				else
				{

					return false;
				}
			}
			return false;
		}
		/// <summary>
		/// Converts each char to one byte, so a character above U+00FF makes Convert.ToByte throw
		/// OverflowException. The result is the 32-character lower-case hex form of the MD5 hash.
		/// </summary>
		private string GetMD5OfString(string myString)
		{
			
			byte[] bModel = new byte[myString.Length];
			
			int i = 0;
			foreach (char cModel in myString)
			{
				bModel[i++] = Convert.ToByte(cModel);			
			}

			System.Security.Cryptography.MD5 md5 =
				System.Security.Cryptography.MD5.Create();
			byte[] hash = md5.ComputeHash(bModel);

			
			StringBuilder sb = new StringBuilder();
			string strModel="";
			
			for (i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("x2"));
			}

			strModel = sb.ToString();
			return strModel;
		}

		private void txSeriennummer_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
		
		}

		/// <summary>
		/// Exchanges only the positions of the two controls; their sizes and tab order stay
		/// unchanged.
		/// </summary>
		private void swapComponents(Control obj1, Control obj2)
		{
			int tmpLeft = obj1.Left;
			int tmpTop = obj1.Top;

			obj1.Left = obj2.Left;
			obj1.Top = obj2.Top;

			obj2.Left = tmpLeft;
			obj2.Top = tmpTop;
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Clears either placeholder when the field receives focus, so the user types into an empty
		/// box.
		/// </summary>
		private void txtSteuer_Enter(object sender, System.EventArgs e)
		{
			if (txtSteuer.Text == "please enter VAT number here" || txtSteuer.Text == "please enter fiscal code number here")
				txtSteuer.Text = "";
		}
	}
}
