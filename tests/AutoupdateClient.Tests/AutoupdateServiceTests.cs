/*
 * Xunit tests that run the built service as a separate mono-service process through
 * LaufenderDienst and talk to it only through files. Each instance gets a fresh temporary root
 * with its own registry and data directory. A test drops an XML request into the Autoupdate
 * directory and reads the response back once the request file has gone. Setup scripts record their
 * arguments and a copy of parameter.txt, so tests can see how the service launched them. Registry
 * writes are checked through the values.xml files that Mono's registry keeps on disk.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Xml.Linq;
using Xunit;

namespace AutoupdateClient.Tests
{
	public class AutoupdateServiceTests
	{
		/// <summary>
		/// Builds an InstallUpdate request by plain concatenation; for example, ("/t/setup.sh", 2,
		/// 30) gives setupFile /t/setup.sh, updateArt 2 and timeout 30.
		/// </summary>
		private static string InstallUpdate(string sSetupFile, int iUpdateArt, int nTimeout)
		{
			return "<InstallUpdate><setupFile>" + sSetupFile + "</setupFile><updateArt>" + iUpdateArt + "</updateArt><timeout>" + nTimeout + "</timeout></InstallUpdate>";
		}

		[Fact]
		public void DienstStartetBeantwortetAnfrageUndEndetMitSigterm()
		{
			using (LaufenderDienst dienst = new LaufenderDienst())
			{
				Assert.Equal("<AutoupdateServiceResponse><error>[SOSTAT.Autoupdate-Service.ProcessAutoupdateServiceRequest] AutoupdateServiceRequest 'Foo' wird nicht unterstützt</error></AutoupdateServiceResponse>",
					dienst.Anfrage("<Foo/>"));
				// Beenden sends kill to the pid in the lock file and returns true only if the
				// process exits within 30 seconds.
				Assert.True(dienst.Beenden());
			}
		}

		[Fact]
		public void KeinXmlGibtAutoupdateServiceResponseMitFehler()
		{
			using (LaufenderDienst dienst = new LaufenderDienst())
			{
				string sResponse = dienst.Anfrage("kein XML");
				Assert.StartsWith("<AutoupdateServiceResponse><error>[SOSTAT.Autoupdate-Service.ProcessAutoupdateServiceRequest] System.Xml.XmlException", sResponse);
			}
		}

		[Fact]
		public void InstallUpdateErfolgreich()
		{
			using (LaufenderDienst dienst = new LaufenderDienst())
			{
				string sSetup = dienst.Setup("setup.sh", "exit 0");
				// With updateArt 2 the response only comes after the script has finished, so
				// status 7 means the run completed and args.txt is already written.
				Assert.Equal("<InstallUpdateResult><status>7</status><error/></InstallUpdateResult>", dienst.Anfrage(InstallUpdate(sSetup, 2, 30)));
				string sDir = Path.GetDirectoryName(sSetup);
				Assert.Matches(@"^/qn /L\*V INSTALL_DB_\d{8}_\d{6}\.LOG /norestart AUTOUPDATE=1$", File.ReadAllText(Path.Combine(sDir, "args.txt")).Trim());
				// The copy shows parameter.txt held only AUTOUPDATE=1 while the setup ran, and the
				// next assertion shows the file is removed afterwards.
				Assert.Equal("AUTOUPDATE=1", File.ReadAllText(Path.Combine(sDir, "parameter.kopie")).Trim());
				Assert.False(File.Exists(Path.Combine(sDir, "parameter.txt")));
			}
		}

		[Fact]
		public void InstallUpdateRegulaererAutoupdateAntwortetSofort()
		{
			using (LaufenderDienst dienst = new LaufenderDienst())
			{
				// das Setup läuft weiter, bis die Datei "weiter" existiert
				string sSetup = dienst.Setup("setup.sh", "timeout 60 sh -c 'until [ -f weiter ]; do sleep 0.1; done'");
				string sDir = Path.GetDirectoryName(sSetup);
				// With updateArt 1 the service answers with status 8 while the script is still
				// looping, and parameter.txt still exists with RESUME=1 added.
				Assert.Equal("<InstallUpdateResult><status>8</status><error/></InstallUpdateResult>", dienst.Anfrage(InstallUpdate(sSetup, 1, 30)));
				Assert.Equal("AUTOUPDATE=1\nRESUME=1", File.ReadAllText(Path.Combine(sDir, "parameter.txt")).Trim());
				// The script may not have reached its cp line yet when the response arrives, so
				// the test polls for the copy.
				LaufenderDienst.WarteBis(() => File.Exists(Path.Combine(sDir, "parameter.kopie")));
				Assert.Matches(@"^/qn /L\*V INSTALL_PROG_\d{8}_\d{6}\.LOG /norestart AUTOUPDATE=1 RESUME=1$", File.ReadAllText(Path.Combine(sDir, "args.txt")).Trim());
				// Lets the looping script end; without this it would keep running until its
				// 60-second timeout.
				File.WriteAllText(Path.Combine(sDir, "weiter"), "");
			}
		}

		[Fact]
		public void InstallUpdateFehlschlaegeGebenStatus6()
		{
			using (LaufenderDienst dienst = new LaufenderDienst())
			{
				string sFehler = dienst.Setup("fehler.sh", "exit 3");
				Assert.Matches("^<InstallUpdateResult><status>6</status><error>.*Exit-Code: 3</error>", dienst.Anfrage(InstallUpdate(sFehler, 2, 30)));

				string sLang = dienst.Setup("lang.sh", "exec sleep 60");
				// updateArt 0 with a one-second timeout against a 60-second sleep produces the
				// not-finished error; exec makes sleep replace the shell process.
				Assert.Matches("^<InstallUpdateResult><status>6</status><error>.*nicht beendet</error>", dienst.Anfrage(InstallUpdate(sLang, 0, 1)));

				string sFehlt = Path.Combine(Path.GetDirectoryName(sLang), "fehlt.sh");
				// The script path does not exist, so starting the process is expected to fail with
				// a Win32Exception in the error text.
				Assert.Matches("^<InstallUpdateResult><status>6</status><error>.*Win32Exception", dienst.Anfrage(InstallUpdate(sFehlt, 2, 30)));

				// This request has no timeout and puts updateArt first; the reply uses the
				// InstallUpdateResponse root, unlike the InstallUpdateResult root above.
				Assert.Matches("^<InstallUpdateResponse><status>6</status><error>.*'setupFile' nicht vorhanden</error>",
					dienst.Anfrage("<InstallUpdate><updateArt>2</updateArt><setupFile>" + sFehler + "</setupFile></InstallUpdate>"));
			}
		}

		[Fact]
		public void SetProgrammAutoupdateParameterSchreibtRegistry()
		{
			const string sRequest = "<SetProgrammAutoupdateParameter><InstallationAktiv>true</InstallationAktiv><InstallationAktivSeit>2026-12-01T10:00:00</InstallationAktivSeit><DownloadVersion>3.2.1</DownloadVersion><InstallVersion>3.2.0</InstallVersion><AutomatischerUpdate>true</AutomatischerUpdate><Periodizitaet>7</Periodizitaet><Status>3</Status><AutomatischeInstallation>false</AutomatischeInstallation><LetzterUpdate>2026-11-30</LetzterUpdate><LetzterAutoupdate>2026-12-02 08:15</LetzterAutoupdate></SetProgrammAutoupdateParameter>";
			using (LaufenderDienst dienst = new LaufenderDienst())
			{
				Assert.Equal("<SetAutoupdateParameterResponse><error/></SetAutoupdateParameterResponse>", dienst.Anfrage(sRequest));
				// Mono schreibt values.xml etwa drei Sekunden nach der Änderung
				string sValues = Path.Combine(dienst.AutoupdateKeyDir, "values.xml");
				// Polls for LetzterAutoupdate because it is the last parameter in the request.
				LaufenderDienst.WarteBis(() => File.Exists(sValues) && File.ReadAllText(sValues).Contains("LetzterAutoupdate"));
				var werte = XElement.Load(sValues).Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => v.Value);
				// Booleans are expected as 1 and 0, and the other values are expected as their
				// text.
				Assert.Equal(new[] { "1", "1", "0", "7", "3", "3.2.1", "3.2.0" },
					new[] { "InstallationAktiv", "AutomatischerUpdate", "AutomatischeInstallation", "Periodizitaet", "Status", "DownloadVersion", "InstallVersion" }.Select(s => werte[s]));
				// Dates are parsed rather than compared as strings, so the stored format does not
				// matter.
				Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), DateTime.Parse(werte["InstallationAktivSeit"]));
				Assert.Equal(new DateTime(2026, 11, 30), DateTime.Parse(werte["LetzterUpdate"]));
				Assert.Equal(new DateTime(2026, 12, 2, 8, 15, 0), DateTime.Parse(werte["LetzterAutoupdate"]));
			}
			// With false only the parent key directory exists and the autoupdate key is missing,
			// and the service is expected to report a write failure.
			using (LaufenderDienst dienst = new LaufenderDienst(false))
			{
				Assert.Contains("ProgrammParameter konnten nicht geschrieben werden", dienst.Anfrage(sRequest));
			}
		}

		[Fact]
		public void AnfrageUndErsetzteAntwortWerdenArchiviert()
		{
			using (LaufenderDienst dienst = new LaufenderDienst())
			{
				string sErsteAntwort = dienst.Anfrage("<Foo/>");
				dienst.Anfrage("<Bar/>");
				string sArchiv = Path.Combine(dienst.AutoupdateDir, "Archiv");
				string[] requests = Directory.GetFiles(sArchiv, "AutoupdateServiceRequest*.xml");
				string[] responses = Directory.GetFiles(sArchiv, "AutoupdateServiceResponse*.xml");
				// Both requests are archived, but only the first response is, because the second
				// one is still the current response file.
				Assert.Equal(2, requests.Length);
				Assert.Single(responses);
				// The suffix is eight digits, an underscore, then nine digits.
				Assert.All(requests.Concat(responses), s => Assert.Matches(@"AutoupdateService(Request|Response)\d{8}_\d{9}\.xml$", s));
				Assert.Equal(sErsteAntwort, File.ReadAllText(responses[0]).Trim());
				// Sorting by content makes the check independent of the order of the timestamped
				// file names.
				Assert.Equal(new[] { "<Bar/>", "<Foo/>" }, requests.Select(s => File.ReadAllText(s)).OrderBy(s => s));
			}
		}

		[Fact]
		public void InstallutilInstalliertDienstAlsLocalSystemAutomatisch()
		{
			string sExe = typeof(SOSTATAutoupdateService).Assembly.Location;
			// installutil is run from a fixed Mono path with the exe's directory as the working
			// directory, and it must exit with 0.
			ProcessStartInfo psi = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + Path.GetFileName(sExe));
			psi.UseShellExecute = false;
			psi.WorkingDirectory = Path.GetDirectoryName(sExe);
			using (Process installutil = Process.Start(psi))
			{
				installutil.WaitForExit();
				Assert.Equal(0, installutil.ExitCode);
			}

			// die Installer, die installutil im Exe findet
			Installer installer = (Installer)Activator.CreateInstance(typeof(SOSTATAutoupdateService).Assembly.GetTypes()
				.Single(t => t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(a => a.RunInstaller)));
			// Reflection repeats installutil's search: it finds the single type marked
			// RunInstaller(true), creates it, and takes its process installer and service
			// installer.
			ServiceProcessInstaller processInstaller = installer.Installers.OfType<ServiceProcessInstaller>().Single();
			ServiceInstaller serviceInstaller = installer.Installers.OfType<ServiceInstaller>().Single();
			Assert.Equal(ServiceAccount.LocalSystem, processInstaller.Account);
			Assert.Equal(ServiceStartMode.Automatic, serviceInstaller.StartType);
			Assert.Equal(new SOSTATAutoupdateService().ServiceName, serviceInstaller.ServiceName);
		}
	}
}
