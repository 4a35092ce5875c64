/*
 * A borderless wait dialog that runs an online registration through the parent form and stores the
 * resulting serial on it. Each tick of the doIt timer stops the timer and calls sendData up to
 * maxTries times, two seconds apart. A known numeric code is reported through the parent's errStr
 * table, a 56-character reply is decoded by umwandelSerial into parentForm.serial, and anything
 * else shows error text and the browser button. The button opens normalRegUrl instead and leaves
 * the serial empty.
 */
namespace RegPAM {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using System.Collections;

	/// <summary>
	/// Zusammenfassung für regfrm.
	/// </summary>
	public class registriereForm : System.Windows.Forms.Form {
		public System.Windows.Forms.Label rf_lbStatus;
		public System.Windows.Forms.Timer doIt;
		private System.ComponentModel.IContainer components;
		private Form1				parentForm;
		public string response;
		public System.Windows.Forms.Button btnExternUrl;
		/// <summary>
		/// Replies "0" to "16" are treated as server result codes, each doubling as an index into
		/// parentForm.errStr.
		/// </summary>
		ArrayList					responseCodes;
		private int					tryCnt;
		private int					maxTries;

		public registriereForm(Form1 _parentForm) {
			InitializeComponent();

			tryCnt = 0;
			maxTries = 10;
			parentForm = _parentForm;
			responseCodes = new ArrayList();
			responseCodes.Add("1");
			responseCodes.Add("2");
			responseCodes.Add("3");
			responseCodes.Add("4");
			responseCodes.Add("5");
			responseCodes.Add("6");
			responseCodes.Add("7");
			responseCodes.Add("8");
			responseCodes.Add("9");
			responseCodes.Add("10");
			responseCodes.Add("11");
			responseCodes.Add("12");
			responseCodes.Add("13");
			responseCodes.Add("14");
			responseCodes.Add("15");
			responseCodes.Add("16");
			responseCodes.Add("0");
			// The webpost_fr reseller localizes title, label and button; sprache "fr" changes only
			// the button.
			if(_parentForm.reseller == "webpost_fr"){
				this.rf_lbStatus.Text = "Veuillez patienter";
				this.Text = "Enregistrement en cours";
				this.btnExternUrl.Text = "Ouvrir la page d’enregistrement dans votre navigateur";
			}
			if(_parentForm.sprache == "fr"){
				this.btnExternUrl.Text = "Ouvrir la page d’enregistrement dans votre navigateur";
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
			this.rf_lbStatus = new System.Windows.Forms.Label();
			this.doIt = new System.Windows.Forms.Timer(this.components);
			this.btnExternUrl = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// rf_lbStatus
			// 
			this.rf_lbStatus.Location = new System.Drawing.Point(8, 8);
			this.rf_lbStatus.Name = "rf_lbStatus";
			this.rf_lbStatus.Size = new System.Drawing.Size(296, 80);
			this.rf_lbStatus.TabIndex = 0;
			this.rf_lbStatus.Text = "Bitte warten.";
			this.rf_lbStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// doIt
			// 
			this.doIt.Interval = 2000;
			this.doIt.Tick += new System.EventHandler(this.doIt_Tick);
			// 
			// btnExternUrl
			// 
			this.btnExternUrl.Location = new System.Drawing.Point(8, 96);
			this.btnExternUrl.Name = "btnExternUrl";
			this.btnExternUrl.Size = new System.Drawing.Size(288, 23);
			this.btnExternUrl.TabIndex = 1;
			this.btnExternUrl.Text = "Registrierungseite im Browser öffnen";
			this.btnExternUrl.Click += new System.EventHandler(this.btnExternUrl_Click);
			// 
			// registriereForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(306, 88);
			this.ControlBox = false;
			this.Controls.Add(this.btnExternUrl);
			this.Controls.Add(this.rf_lbStatus);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "registriereForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Registriere...";
			this.ResumeLayout(false);
		}
		#endregion
		private void doIt_Tick(object sender, System.EventArgs e) {
			this.tryCnt = 0;
			// Stopping the timer keeps the blocking loop below from being re-entered by later
			// ticks.
			doIt.Enabled = false;
			bool error = false;
			string tmpErr = "";

			// Only an exception moves on to another try; any reply leaves the loop, so at most 10
			// calls are made.
			for (; tryCnt < this.maxTries; tryCnt++) {
				error = false;
				System.Threading.Thread.Sleep(2000);
				try{
					parentForm.serial = "";
					response = parentForm.sendData(parentForm.regUrl, parentForm.reseller);
					if (responseCodes.Contains(response)) {
						this.doError(response, "");
						this.Close();
						error = false;
						break;
					}else if (response.Length == 56) {
						parentForm.serial = this.umwandelSerial(response);
						this.Close();
						error = false;
						break;
					}else{
						tmpErr = response;
						error = true;
						break;
					}
				}catch(Exception ex){
					tmpErr = ex.Message;
					error = true;
					continue;
				}
			}
			// ClientSize height 88 hides the button at y 96, so growing the form to 152 reveals
			// it.
			if(error == true){
				this.Height = 152;
				this.doError("0", tmpErr);
			}
		}
		private void doError(string errCode, string message){
			if(errCode == "0"){
				rf_lbStatus.Text = (string) parentForm.errStr[Convert.ToInt16(errCode)];
				// Detailed text is shown only when this file exists; otherwise only errStr[0]
				// appears.
				if(File.Exists(@"C:\debug.inf")){
					MessageBox.Show(message);
				}
			}else{
				MessageBox.Show((string) parentForm.errStr[Convert.ToInt16(errCode)]);
			}
		}
		/// <summary>
		/// Reads each hex pair as one character (56 hex digits give 28 Base64 characters, 21
		/// bytes), decodes the Base64, then reorders dash-separated parts, e.g. "A-B-C-D" becomes
		/// "A-D-B-C".
		/// </summary>
		public string umwandelSerial(string serial){
			string tmp = "";
			string decoded = "";
			for (int i = 0; i < serial.Length; i = i+2) {
				Int16 intS = Convert.ToInt16(serial.Substring(i, 2), 16);
				tmp = tmp + Convert.ToChar(intS);
			}
			byte[] bytes = Convert.FromBase64String(tmp);
			foreach (byte bbyte in bytes) {
				decoded = decoded + Convert.ToChar(bbyte);
			}

			string[] SEL = decoded.Split('-');
			return SEL[0] + "-" + SEL[3] + "-" + SEL[1] + "-" + SEL[2];
		}

		private void btnExternUrl_Click(object sender, System.EventArgs e) {
			System.Diagnostics.Process.Start(parentForm.normalRegUrl);
			// An empty serial tells the parent that no serial was obtained here.
			parentForm.serial = "";
			this.Close();
		}
	}
}
