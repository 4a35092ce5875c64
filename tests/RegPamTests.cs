/*
 * Drives RegPAM.Form1 under mono through Gui. The tests cover parameter errors, the dump written
 * when the language file is missing, the registration queries and serial entry. Server uses
 * openssl to make a certificate, installs it with cert-sync into its own HOME, and starts
 * RegServer on a free port while collecting the lines it prints. Tests point the program's
 * http_proxy and HOME at the server and check the query it printed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests
{
	public class RegPamTests
	{
		static readonly Type program = typeof(RegPAM.Form1);

		/// <summary>
		/// The stand-in registration server on a free port, with the lines it printed, and a HOME
		/// whose Mono trusts its certificate alone.
		/// </summary>
		sealed class Server : IDisposable
		{
			readonly Process proc;
			readonly List<string> lines = new List<string>();
			public readonly string Proxy;
			public readonly string Home = Path.Combine(Path.GetTempPath(), "regserver" + Guid.NewGuid().ToString("N"));

			public Server()
			{
				Directory.CreateDirectory(Home);
				// The subjectAltName covers all three registration host names, so the TLS
				// handshake succeeds for any of them through the tunnel.
				run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=registration-a.example -addext "
					+ "subjectAltName=DNS:registration-a.example,DNS:registration-b.example,DNS:registration-c.example -keyout server.key -out server.crt");
				// The PFX gets an empty export password, matching the empty password RegServer
				// opens it with.
				run("openssl", "pkcs12 -export -legacy -in server.crt -inkey server.key -out server.pfx -passout pass:");
				// With HOME set to Home, cert-sync --user puts the certificate into this HOME's
				// Mono user store. The program sees that store when started with Gui.Home.
				run("cert-sync", "--user server.crt");
				// Port 0 lets the system choose a free port. The listener is stopped right away so
				// RegServer can bind that port.
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				int port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
				ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + typeof(RegServer.Program).Assembly.Location + "\" " + port + " \"" + Path.Combine(Home, "server.pfx") + "\"");
				psi.UseShellExecute = false;
				psi.RedirectStandardOutput = true;
				proc = Process.Start(psi);
				// Output lines arrive on another thread while Request reads the list, so both take
				// the same lock.
				proc.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
				proc.BeginOutputReadLine();
				Proxy = "http://127.0.0.1:" + port;
				// Waiting for the startup line ensures the server listens before any test starts
				// the program.
				Request("Lauscht");
			}

			/// <summary>Waits for the first printed line that starts so.</summary>
			public string Request(string start)
			{
				string found = null;
				// FirstOrDefault returns the earliest matching line, so a repeated request path
				// yields its first occurrence.
				Gui.Until(() => { lock (lines) return (found = lines.FirstOrDefault(l => l.StartsWith(start))) != null; }, start);
				return found;
			}

			void run(string file, string args)
			{
				ProcessStartInfo psi = new ProcessStartInfo(file, args);
				psi.WorkingDirectory = Home;
				psi.EnvironmentVariables["HOME"] = Home;
				psi.UseShellExecute = false;
				psi.RedirectStandardOutput = true;
				psi.RedirectStandardError = true;
				using (Process p = Process.Start(psi))
				{
					// Stdout is drained before waiting so the child can't stall on a full pipe;
					// stderr is read only for the failure message.
					p.StandardOutput.ReadToEnd();
					Assert.True(p.WaitForExit(30000) && p.ExitCode == 0, file + " " + args + ": " + p.StandardError.ReadToEnd());
				}
			}

			public void Dispose()
			{
				proc.Kill();
				proc.WaitForExit(10000);
				try { Directory.Delete(Home, true); } catch { }
			}
		}

		static Gui withLanguageFile()
		{
			Gui g = new Gui();
			// The language file is copied from the test output folder into the program's folder,
			// where it is looked up.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "regPam_de.txt"), g.At("regPam_de.txt"));
			return g;
		}

		[Fact]
		public void FewerThanTwoParametersShowItsMessageThenEnds()
		{
			using (Gui g = withLanguageFile())
			{
				// A single parameter is too few.
				g.Start(program, "de");
				g.Answer();
				g.WaitExit(30);
			}
		}

		[Fact]
		public void MissingLanguageFileLeavesTheDump()
		{
			using (Gui g = new Gui())
			{
				g.Start(program, "de dpcom");
				g.Answer();
				Gui.Until(() => File.Exists(g.At("dump")), "dump");
				string[] dump = null;
				// The dump may still be open for writing, so IOException means retry until its
				// last expected line is present.
				Gui.Until(() => { try { dump = File.ReadAllLines(g.At("dump")); return dump.Contains("rf_lbStatus=Bitte warten."); } catch (IOException) { return false; } }, "whole dump");
				// The dump's first line is the window title; the rest are key=value lines.
				Assert.Equal("Setup - Registrierung", dump[0]);
				Assert.Contains("btnOk=Ok|Registrieren", dump);
				Assert.Contains("lbUser=*Benutzername:", dump);
			}
		}

		[Fact]
		public void NewCustomerFormIsSentToTheServer()
		{
			using (Server server = new Server())
			using (Gui g = withLanguageFile())
			{
				// Proxy and Home must be set before Start, which copies them into the child's
				// environment.
				g.Proxy = server.Proxy;
				g.Home = server.Home;
				g.Start(program, "de dpcom");
				g.Click(g.Window("Neuer Print&Mail - Kunde"), 10, 10);
				// Benutzername, Anrede, Titel, Vorname, Nachname, Strasse, PLZ, Ort, Firma, Privat, Land,
				// Telefon, Telefax, E-Mail, WWW, AGB, Vertriebsreferenz, Sprache
				g.Keys("Tab");
				g.Type("maxuser");
				// Each Down moves a list to its next entry; the expected query shows which
				// salutation and country result.
				g.Keys("Tab Down Tab Tab");
				g.Type("Max");
				g.Keys("Tab");
				g.Type("Muster");
				g.Keys("Tab");
				g.Type("Hauptstr 1");
				g.Keys("Tab");
				g.Type("12345");
				g.Keys("Tab");
				g.Type("Berlin");
				g.Keys("Tab");
				g.Type("Muster GmbH");
				g.Keys("Tab Tab Down Tab");
				g.Type("030123");
				g.Keys("Tab Tab");
				g.Type("max@example.org");
				g.Keys("Tab Tab space Tab Tab Down");
				g.Click(g.Window("Registrieren"), 10, 10);

				// In the query, spaces are sent as %20 and @ as %40, and the address ends with an
				// encoded carriage return, %0d.
				string query = server.Request("/registerByClient.php?");
				Assert.Contains("ip=127.0.0.1&username=maxuser&keineFirma=0&firma=Muster%20GmbH&anrede=Herr&", query);
				Assert.Contains("&forename=Max&name=Muster&address=Hauptstr%201%0d&zip=12345&city=Berlin&country=Belgien&telephone=030123&", query);
				Assert.Contains("&email=max%40example.org&", query);
				Assert.EndsWith("&L=de&agbAkzeptiert=einverstanden&reseller=dp&action=registrieren", query);
				// getIp.php must also have been requested.
				server.Request("/getIp.php");
			}
		}

		[Fact]
		public void XmlFilePrefillsTheForm()
		{
			using (Server server = new Server())
			using (Gui g = withLanguageFile())
			{
				// The XML escapes & as &amp;. The query below shows the decoded & and #
				// percent-encoded as %26 and %23.
				g.Write("prefill.xml", "<?xml version=\"1.0\"?><registrierung><username>erika</username><firma>Beispiel &amp; Partner #1</firma>"
					+ "<anrede>Frau</anrede><name>Mustermann</name><forename>Erika</forename><address>Weg 2</address>"
					+ "<city>Bern</city><zip>3000</zip><country>Schweiz</country><telephone>031999</telephone>"
					+ "<email>erika@example.org</email><sprache>Englisch</sprache></registrierung>");
				g.Proxy = server.Proxy;
				g.Home = server.Home;
				// The third parameter is the XML file. The second parameter shows up as reseller,
				// and sprache Englisch shows up as L=en.
				g.Start(program, "de webtobrief prefill.xml");
				g.Click(g.Window("Neuer Print&Mail - Kunde"), 10, 10);
				// This box is confirmed before Registrieren is clicked.
				g.Click(g.Window("Ich habe die Informationen.*"), 10, 10);
				g.Click(g.Window("Registrieren"), 10, 10);

				string query = server.Request("/registerByClient.php?");
				Assert.Contains("&username=erika&keineFirma=0&firma=Beispiel%20%26%20Partner%20%231&anrede=Frau&title=&forename=Erika&name=Mustermann&address=Weg%202%0d&zip=3000&city=Bern&country=Schweiz&telephone=031999&", query);
				Assert.Contains("&email=erika%40example.org&", query);
				Assert.EndsWith("&L=en&agbAkzeptiert=einverstanden&reseller=webtobrief&action=registrieren", query);
			}
		}

		[Fact]
		public void WrongSerialsLeaveOkWithoutEffectAndAbbrechenGivesExitCode1()
		{
			using (Gui g = withLanguageFile())
			{
				g.Start(program, "de dpcom");
				g.Click(g.Window("Registrierung"), 5, 5);
				g.Keys("Tab Tab");
				g.Type("ABCD-EFGH-IJKL-MNOP");
				// Ok is clicked once with the 16-character serial and again after an extra Q.
				// Neither click ends the program within two seconds.
				g.Click(g.Window("Ok"), 10, 10);
				g.Type("Q");
				g.Click(g.Window("Ok"), 10, 10);
				Assert.False(g.Proc.WaitForExit(2000));
				g.Click(g.Window("Abbrechen"), 10, 10);
				// Abbrechen ends the program with exit code 1.
				Assert.Equal(1, g.WaitExit(30));
			}
		}
	}
}
