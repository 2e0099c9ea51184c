using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace AutoupdateClient.Tests
{
	/// <summary>
	/// startet das gebaute Exe unter mono-service mit eigener Registry (MONO_REGISTRY_PATH) und eigenem Datenverzeichnis
	/// </summary>
	public sealed class LaufenderDienst : IDisposable
	{
		public readonly string Root;
		public readonly string AutoupdateDir;
		public readonly string AutoupdateKeyDir;
		private readonly string m_strLockFile;
		private readonly Process m_Dienst;

		public LaufenderDienst(bool bMitAutoupdateKey = true)
		{
			Root = Path.Combine(Path.GetTempPath(), "autoupdate-" + Path.GetRandomFileName());
			string sKeyDir = Path.Combine(Root, "registry/LocalMachine/software/allador/sostat3");
			AutoupdateKeyDir = Path.Combine(sKeyDir, "autoupdate");
			Directory.CreateDirectory(bMitAutoupdateKey ? AutoupdateKeyDir : sKeyDir);
			string sDataDir = Path.Combine(Root, "data");
			AutoupdateDir = Path.Combine(sDataDir, "Autoupdate");
			Directory.CreateDirectory(AutoupdateDir);
			new XElement("values", new XElement("value", new XAttribute("name", "GemeinsameDaten"), new XAttribute("type", "string"), sDataDir))
				.Save(Path.Combine(sKeyDir, "values.xml"));

			m_strLockFile = Path.Combine(Root, "dienst.lock");
			string sExe = typeof(SOSTATAutoupdateService).Assembly.Location;
			ProcessStartInfo psi = new ProcessStartInfo("mono-service", "--no-daemon -l:" + m_strLockFile + " " + sExe);
			psi.UseShellExecute = false;
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
			m_Dienst = Process.Start(psi);
			WarteBis(() => File.Exists(m_strLockFile) && File.ReadAllText(m_strLockFile).Trim().Length > 0);
		}

		/// <summary>
		/// Anfrage unter anderem Namen schreiben, an ihren Platz verschieben und auf die Antwort warten
		/// </summary>
		public string Anfrage(string sXml)
		{
			string sTemp = Path.Combine(AutoupdateDir, "Anfrage.tmp");
			string sRequest = Path.Combine(AutoupdateDir, "AutoupdateServiceRequest.xml");
			File.WriteAllText(sTemp, sXml);
			File.Move(sTemp, sRequest);
			// die Anfrage wird erst nach dem Schreiben der Antwort archiviert
			WarteBis(() => !File.Exists(sRequest));
			return File.ReadAllText(Path.Combine(AutoupdateDir, "AutoupdateServiceResponse.xml")).Trim();
		}

		/// <summary>
		/// ausführbares Setup-Skript anlegen, das seine Argumente und parameter.txt festhält
		/// </summary>
		public string Setup(string sName, string sBefehle)
		{
			string sDir = Path.Combine(Root, "setup");
			Directory.CreateDirectory(sDir);
			string sPath = Path.Combine(sDir, sName);
			File.WriteAllText(sPath, "#!/bin/sh\necho \"$@\" > args.txt\ncp parameter.txt parameter.kopie\n" + sBefehle + "\n");
			Process.Start("chmod", "+x " + sPath).WaitForExit();
			return sPath;
		}

		/// <summary>
		/// SIGTERM an den Dienst, wie README es beschreibt; true, wenn er sich beendet hat
		/// </summary>
		public bool Beenden()
		{
			if (!m_Dienst.HasExited)
			{
				Process.Start("kill", File.ReadAllText(m_strLockFile).Trim()).WaitForExit();
			}
			return m_Dienst.WaitForExit(30000);
		}

		public void Dispose()
		{
			if (!Beenden())
			{
				m_Dienst.Kill();
			}
			Directory.Delete(Root, true);
		}

		public static void WarteBis(Func<bool> bedingung)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!bedingung())
			{
				Assert.True(sw.Elapsed < TimeSpan.FromSeconds(60), "Zeitüberschreitung beim Warten");
				Thread.Sleep(100);
			}
		}
	}
}
