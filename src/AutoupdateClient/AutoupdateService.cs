/*
 * Runs as a Windows service that polls a shared data folder for an XML request, carries it out and
 * writes an XML reply next to it. The constructor builds the service name from the application
 * name and sets up a 250 ms timer, and OnStart starts that timer. Each tick pauses the timer,
 * takes a static lock and reads the data folder from the local-machine registry. If
 * AutoupdateServiceRequest.xml exists there, ProcessAutoupdateServiceRequest looks at the root
 * element and either runs a setup package or copies parameters into the registry. The reply
 * replaces AutoupdateServiceResponse.xml after any older reply is moved to an Archiv subfolder.
 * The request is archived last, so the next tick does not find it again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Xml;
using System.ServiceProcess;
using System.Timers;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace AutoupdateClient
{
	/// <summary>
	/// Status codes written into the &lt;status&gt; element of replies as plain integers, numbered
	/// from 0 in the order they are declared, so reordering the members changes what readers of the
	/// reply receive.
	/// </summary>
	public enum enumAutoupdatestatus 
	{
		KeineAktionDurchgefuehrt,
		AnfrageNichtErfolgreich,
		AnfrageErfolgreichOhneUpdates,
		AnfrageErfolgreichMitUpdates,
		DownloadNichtErfolgreich,
		DownloadErfolgreich,
		InstallationNichtErfolgreich,
		InstallationErfolgreich,
		ProgrammInstallationInProgress
	}
	
	public partial class AutoupdateService : ServiceBase
	{
		/// <summary>
		/// nur für Designer notwendig:
		/// </summary>
		public AutoupdateService()
		{
			// OnStart and OnStop use m_tTimer, which only the other constructor creates.
			m_strApplication = "";
		}

		public AutoupdateService(string sApplication)
		{
			m_strApplication = sApplication;
			// This call is required by the Windows.Forms Component Designer.
			InitializeComponent();

			// Assigned after InitializeComponent, which sets a placeholder name. OnStop and the
			// event-log writes in t_Elapsed use this name; for example, application "ABC" gives
			// "ABC.Autoupdate-Service".
			ServiceName = m_strApplication + ".Autoupdate-Service";

			// Timer für AutoupdateServiceRequest.xml anlegen
			m_tTimer = new System.Timers.Timer(250);
			// The timer resets itself, but t_Elapsed disables it while working and re-enables it
			// at the end, so a long installation does not queue further ticks.
			m_tTimer.Elapsed += new ElapsedEventHandler(this.t_Elapsed);
		}
		protected override void OnStart(string[] args)
		{
			// The result is ignored here because t_Elapsed calls it again on every tick, so a
			// registry value added later is picked up without a restart.
			InitCommonAutoupdateDataDir();
			// Cleared before the timer starts because t_Elapsed re-enables the timer only while
			// this flag is false.
			m_bGestoppt = false;
			m_tTimer.Start();
		}

		protected override void OnStop()
		{
			// Set before stopping the timer so that a tick already running leaves the timer off
			// when it reaches its last line.
			m_bGestoppt = true;
			System.ServiceProcess.ServiceController s = new System.ServiceProcess.ServiceController(ServiceName);
			ServiceControllerStatus st = s.Status;

			m_tTimer.Stop();
		}

		/// <summary>
		/// Sperre für die Verarbeitung der AutoupdateServiceRequests
		/// </summary>
		private static readonly object m_LogLock = new object();

		/// <summary>
		/// alle 250 millisek
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void t_Elapsed(object sender, ElapsedEventArgs e){
			string sAutoupdateServiceRequest = "";
			m_tTimer.Enabled = false;
			try
			{
				// The lock is static, so requests are processed one at a time even if several
				// service instances run in this process.
				lock(m_LogLock)
				{
					// Reads the registry again on each tick. If the value is missing, the tick
					// does nothing apart from re-arming the timer.
					if (InitCommonAutoupdateDataDir())
					{
						sAutoupdateServiceRequest = m_strCommonAutoupdateDataDir + @"\AutoupdateServiceRequest.xml";
						if (File.Exists(sAutoupdateServiceRequest))
						{
							ProcessAutoupdateServiceRequest(sAutoupdateServiceRequest);
						}
					}
				}
			}
			catch (Exception ex)
			{
				/* NOTE: there can be no logging or opening of forms here, because then the application would receive another exception, etc. -> dead lock */
				EventLog.WriteEntry(ServiceName, "Exception: " + ex.Message, EventLogEntryType.Error);
			}
			// Reached after a logged exception too, so polling continues. A request that throws
			// before being archived stays in place and is tried again on the next tick.
			m_tTimer.Enabled = !m_bGestoppt;
		}
		/// <summary>
		/// common Autoupdate Data-Verzeichnis ermitteln und speichern
		/// </summary>
		/// <returns></returns>
		private bool InitCommonAutoupdateDataDir()
		{
			bool bResult = false;
			// With an empty subkey, GetRegistryKeyPath returns the application's base key, which
			// ends in the application name followed by "3".
			RegistryKey rk = GetRegistryKey(Registry.LocalMachine, "");
			if (rk != null)
			{
				// A missing value becomes an empty string, which makes the method return false.
				m_strCommonAutoupdateDataDir = rk.GetValue("GemeinsameDaten")?.ToString() ?? "";
				if (m_strCommonAutoupdateDataDir.Length > 0)
				{
					// For example, a value of C:\Data becomes C:\Data\Autoupdate.
					m_strCommonAutoupdateDataDir += @"\Autoupdate";
				}
				bResult = (m_strCommonAutoupdateDataDir.Length > 0);
				rk.Close();
			}
			return bResult;
		}
		/// <summary>
		/// registry key path
		/// </summary>
		/// <param name="rkRoot"></param>
		/// <param name="sRegistryKey"></param>
		/// <returns></returns>
		private string GetRegistryKeyPath(RegistryKey rkRoot, string sRegistryKey)
		{
			string sRegistryKeyPath = "";
			// Under the Users hive the path goes through the .DEFAULT profile; every other root
			// uses Software directly.
			if (rkRoot.Equals(Registry.Users))
			{
				sRegistryKeyPath = @".DEFAULT\Software\Allador\";
			}
			else
			{
				sRegistryKeyPath = @"Software\Allador\";
			}
			// A literal "3" follows the application name. For example, application "ABC" with
			// subkey "Autoupdate" under LocalMachine gives Software\…\ABC3\Autoupdate.
			sRegistryKeyPath = sRegistryKeyPath + m_strApplication + @"3\" + sRegistryKey;
			return sRegistryKeyPath;
		}
		/// <summary>
		/// ermittelt Registry-Key
		/// </summary>
		/// <param name="rkRoot"></param>
		/// <param name="strRegistryKey"></param>
		/// <returns></returns>
		private RegistryKey GetRegistryKey(RegistryKey rkRoot, string strRegistryKey)
		{
			try
			{
				// OpenSubKey returns null when the key does not exist, and any exception is also
				// turned into null, so callers only need to check for null.
				return rkRoot.OpenSubKey(GetRegistryKeyPath(rkRoot, strRegistryKey));
			}
			catch (Exception)
			{
				return null;
			}
		}


		/// <summary>
		/// ausgewählten AutoupdateServiceRequest verarbeiten
		/// </summary>
		private void ProcessAutoupdateServiceRequest(string sAutoupdateServiceRequestFile)
		{
			string sAutoupdateServiceResponse = "";
			int iUpdateArt = 0;
			// If there is no timeout element, the later wait is effectively unlimited
			// (Int32.MaxValue milliseconds).
			int nTimeout = Int32.MaxValue;

			try
			{
				XmlDocument objAutoupdateServiceRequest = new XmlDocument();
				// With no resolver, the load fetches no external DTDs or entities.
				objAutoupdateServiceRequest.XmlResolver = null;
				objAutoupdateServiceRequest.Load(sAutoupdateServiceRequestFile);
				XmlNode childnode = objAutoupdateServiceRequest.DocumentElement.SelectSingleNode("updateArt");
				if (childnode != null)
				{
					// Text that is not a number throws here; the catch below turns that into an
					// error reply.
					iUpdateArt = Convert.ToInt32(childnode.InnerXml);
				}
				childnode = objAutoupdateServiceRequest.DocumentElement.SelectSingleNode("timeout");
				if (childnode != null)
				{
					// Converts seconds to milliseconds, for example 600 becomes 600000. In the
					// default unchecked context, values above 2147483 wrap around.
					nTimeout = Convert.ToInt32(childnode.InnerXml) * 1000;
				}
				//Anhand des Tags kommt eine verschiedene Aktion zum Tragen
				if (objAutoupdateServiceRequest.DocumentElement.Name == "InstallUpdate")
				{
					// Only the first child is checked, so setupFile must come before updateArt and
					// timeout. A root with no children throws here and gets the generic error
					// reply.
					XmlNode cnChild = objAutoupdateServiceRequest.DocumentElement.FirstChild;
					if (cnChild.Name == "setupFile")
					{
						// kommt nach Erhalt der 3 Autoupdate-Dateien, d.h. wenn 
						// download und überprüfungen ok sind
						sAutoupdateServiceResponse = InstallUpdate(cnChild.InnerText, iUpdateArt, nTimeout);
					}
					else
					{
						sAutoupdateServiceResponse = "<InstallUpdateResponse>"
							+ "<status>" + Convert.ToInt32(enumAutoupdatestatus.InstallationNichtErfolgreich).ToString() + "</status>"
							+ "<error>[" + ServiceName + ".ProcessAutoupdateServiceRequest] XML-Element 'setupFile' nicht vorhanden</error>"
							+ "</InstallUpdateResponse>";
					}
				}// InstallUpdate
				else if (objAutoupdateServiceRequest.DocumentElement.Name == "SetProgrammAutoupdateParameter")
				{
					// The whole root element is passed as text and parsed again by the called
					// method.
					sAutoupdateServiceResponse = SetProgrammAutoupdateParameter(objAutoupdateServiceRequest.DocumentElement.OuterXml);
				}
				else
				{
					sAutoupdateServiceResponse = "<AutoupdateServiceResponse>"
						+ "<error>[" + ServiceName + ".ProcessAutoupdateServiceRequest] AutoupdateServiceRequest '" + objAutoupdateServiceRequest.DocumentElement.Name + "' wird nicht unterstützt</error>"
						+ "</AutoupdateServiceResponse>";
				}
			}
			catch (System.Exception exp)
			{
				// The exception text is escaped so that characters such as < and & do not break
				// the reply XML.
				sAutoupdateServiceResponse = "<AutoupdateServiceResponse>"
					+ "<error>[" + ServiceName + ".ProcessAutoupdateServiceRequest] " + SecurityElement.Escape(exp.ToString()) + "</error>"
					+ "</AutoupdateServiceResponse>";
			}

			// Any previous reply is archived before writing, so the file only ever holds the reply
			// to the latest request.
			string sResponseFileName = m_strCommonAutoupdateDataDir + @"\" + "AutoupdateServiceResponse.xml";
			if (File.Exists(sResponseFileName))
			{
				// Archived under the same timestamp scheme as the request, in the same Archiv
				// folder.
				ArchiveFile(sResponseFileName);
			}
			/* Wir schreiben jetzt die entsprechende Antwort auf die Anfrage in das XML File zurück
					   * wir verwenden das selbe Format wie bei InstallUpdateResponse aus dem IAutoupdateServiceClient 
					   */
			using (StreamWriter streamWriter = File.CreateText(sResponseFileName))
			{
				streamWriter.WriteLine(sAutoupdateServiceResponse);
				streamWriter.Close();
			}

			/* verarbeitete AutoupdateServiceRequest archivieren */
			ArchiveFile(sAutoupdateServiceRequestFile);
		}
		/// <summary>
		/// Datei ins Unterverzeichnis ARCHIV verschieben
		/// </summary>
		/// <param name="sPath"></param>
		private void ArchiveFile(string sPath)
		{
			/* ARCHIV-Verzeichnis ermitteln oder anlegen */
			string sArchivFolder = Directory.GetParent(sPath)?.ToString() + @"\Archiv";
			string sFilenameWithoutExtension = Path.GetFileNameWithoutExtension(sPath);
			string sExtensionWithPoint = Path.GetExtension(sPath);

			DateTime dt = System.DateTime.Now;
			// The timestamp is yyyyMMdd_HHmmss followed by three-digit milliseconds, and is added
			// to the name with no separator.
			string sDateTime = string.Format("{0:d4}{1:d2}{2:d2}_{3:d2}{4:d2}{5:d2}{6:d3}",
				dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond
				);
            // Created on first use. CreateDirectory would also succeed if the folder already
            // existed.
            if (!System.IO.Directory.Exists(sArchivFolder))
            {
	            System.IO.Directory.CreateDirectory(sArchivFolder);
            }

			//im Archiv-Unterverzeichnis steht der Timestamp am Ende des Dateinamens
			string sArchivPath = sArchivFolder + @"\" + sFilenameWithoutExtension + sDateTime + sExtensionWithPoint;
			// File.Move throws if the target already exists, for example when two files with the
			// same name are archived within the same millisecond.
			File.Move(sPath, sArchivPath);
		}
		/// <summary>
		/// setzt XML aus AutoupdateParameter.xml in Registryschlüssel um
		/// </summary>
		/// <param name="sAutoupdateParameterXML"></param>
		/// <returns></returns>
		private string SetProgrammAutoupdateParameter(string sAutoupdateParameterXML)
		{
			string sAutoupdateServiceResponse = "";
			try
			{
				XmlDocument objAutoupdateParameterXML = new XmlDocument();
				objAutoupdateParameterXML.LoadXml(sAutoupdateParameterXML);
				// Missing or unparsable elements produce defaults: false, 0, DateTime.MinValue or
				// an empty string. Bad values are therefore stored rather than rejected.
				bool bInstallationAktiv = this.GetInnerBool(objAutoupdateParameterXML, "InstallationAktiv");
				System.DateTime dtInstallationAktivSeit = this.GetInnerDateTime(objAutoupdateParameterXML, "InstallationAktivSeit");

				string sDownloadVersion = this.GetInnerText(objAutoupdateParameterXML, "DownloadVersion");
				string sInstallVersion = this.GetInnerText(objAutoupdateParameterXML, "InstallVersion");

				bool bAutomatischerUpdate = this.GetInnerBool(objAutoupdateParameterXML, "AutomatischerUpdate");
				int nPeriodizitaet = this.GetInnerInt(objAutoupdateParameterXML, "Periodizitaet");
				int iStatus = this.GetInnerInt(objAutoupdateParameterXML, "Status");

				bool bAutomatischeInstallation = this.GetInnerBool(objAutoupdateParameterXML, "AutomatischeInstallation");

				DateTime dtLetzterUpdate = this.GetInnerDateTime(objAutoupdateParameterXML, "LetzterUpdate");

				DateTime dtLetzterAutoupdate = this.GetInnerDateTime(objAutoupdateParameterXML, "LetzterAutoupdate");

				// Opened for writing. OpenSubKey does not create keys, so the Autoupdate key must
				// already exist or the not-written error below is returned.
				RegistryKey rk = this.GetAutoupdateRegistryKey(true);
				if (rk != null)
				{
					// A bool written as DWord is stored as 1 or 0.
					rk.SetValue("InstallationAktiv", bInstallationAktiv, RegistryValueKind.DWord);
					// DateTime.ToString uses the service account's current culture, so whoever
					// reads the stored text must parse it with the same culture.
					rk.SetValue("InstallationAktivSeit", dtInstallationAktivSeit.ToString(), RegistryValueKind.String);

					rk.SetValue("DownloadVersion", sDownloadVersion, RegistryValueKind.String);
					rk.SetValue("InstallVersion", sInstallVersion, RegistryValueKind.String);

					rk.SetValue("AutomatischerUpdate", bAutomatischerUpdate, RegistryValueKind.DWord);
					rk.SetValue("Periodizitaet", nPeriodizitaet, RegistryValueKind.DWord);
					rk.SetValue("Status", iStatus, RegistryValueKind.DWord);

					rk.SetValue("AutomatischeInstallation", bAutomatischeInstallation, RegistryValueKind.DWord);

					rk.SetValue("LetzterUpdate", dtLetzterUpdate.ToString(), RegistryValueKind.String);

					rk.SetValue("LetzterAutoupdate", dtLetzterAutoupdate.ToString(), RegistryValueKind.String);
					rk.Close();

					// An empty error element is how this reply signals success.
					sAutoupdateServiceResponse = "<SetAutoupdateParameterResponse><error/></SetAutoupdateParameterResponse>";
				}
				else
				{
					sAutoupdateServiceResponse = "<SetAutoupdateParameterResponse><error>[" + ServiceName + ".SetProgrammAutoupdateParameter] ProgrammParameter konnten nicht geschrieben werden</error></SetAutoupdateParameterResponse>";
				}
			}
			catch (Exception ex)
			{
				sAutoupdateServiceResponse = "<SetAutoupdateParameterResponse><error>[" + ServiceName + ".SetProgrammAutoupdateParameter] " + SecurityElement.Escape(ex.ToString()) + "</error></SetAutoupdateParameterResponse>";
			}
			return sAutoupdateServiceResponse;
		}
		/// <summary>
		/// XML-Wert lesen Text
		/// </summary>
		private string GetInnerText(XmlDocument objXMLDoc, string pstrElement)
		{
			XmlNode childnode = objXMLDoc.DocumentElement.SelectSingleNode(pstrElement);
			if (childnode != null)
			{
				return childnode.InnerText;
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// XML-Wert lesen Integer
		/// </summary>
		private int GetInnerInt(XmlDocument objXMLDoc, string pstrElement)
		{
			int iResult;
			// If parsing fails, iResult is left at 0.
			Int32.TryParse(GetInnerText(objXMLDoc, pstrElement), out iResult);
			return iResult;
		}
		/// <summary>
		/// XML-Wert lesen Datum
		/// </summary>
		private System.DateTime GetInnerDateTime(XmlDocument objXMLDoc, string pstrElement)
		{
			System.DateTime dtResult;
			// Unparsable or missing text gives DateTime.MinValue. Parsing uses the current
			// culture.
			DateTime.TryParse(GetInnerText(objXMLDoc, pstrElement), out dtResult);
			return dtResult;
		}
		/// <summary>
		/// XML-Wert lesen Boolean
		/// </summary>
		private bool GetInnerBool(XmlDocument objXMLDoc, string pstrElement)
		{
			bool bResult;
			// bool.TryParse accepts only "true" or "false" in any letter case; for example, "1"
			// gives false.
			bool.TryParse(GetInnerText(objXMLDoc, pstrElement), out bResult);
			return bResult;
		}
		/// <summary>
		/// registry key path
		/// </summary>
		/// <param name="rkRoot"></param>
		/// <returns></returns>
		private string GetAutoupdateRegistryKeyPath(RegistryKey rkRoot)
		{
			return GetRegistryKeyPath(rkRoot, "Autoupdate");
		}
		/// <summary>
		/// ermittelt Registry-Key AUTOUPDATE
		/// </summary>
		/// <returns></returns>
		private RegistryKey GetAutoupdateRegistryKey(bool bWriteable)
		{
			try
			{
				// The boolean decides whether the key is opened read-only or writable. Errors
				// become null, as in GetRegistryKey.
				return Registry.LocalMachine.OpenSubKey(GetAutoupdateRegistryKeyPath(Registry.LocalMachine), bWriteable);
			}
			catch (Exception)
			{
				return null;
			}
		}
		/// <summary>
		/// asynchrone Update-Installation
		/// </summary>
		/// <param name="sSetupFile"></param>
		/// <param name="iUpdateArt"></param>
		/// <param name="iTimeout"></param>
		/// <returns></returns>
		private string InstallUpdate(string sSetupFile, int iUpdateArt, int iTimeout)
		{
			string sInstallUpdateResponse = "";
			string sSetupFileDirectory;
			bool bSilent = false;
			String sSilentFile = @"parameter.txt";
			// Only updateArt 1 takes the resume path, which starts setup without waiting for it to
			// finish.
			bool bResume = iUpdateArt == 1; // regulärer Autoupdate
			System.IO.FileInfo fi = new System.IO.FileInfo(sSetupFile);
			sSetupFileDirectory = fi.DirectoryName;
			// The same properties go on the command line and into parameter.txt, for example
			// "AUTOUPDATE=1 RESUME=1" when resuming.
			string sMSIArgs = "AUTOUPDATE=1";
			if (bResume) sMSIArgs +=" RESUME=1";

			//Parameterdatei im gleichen Verzeichnis wie das Setup-File schreiben
			using (System.IO.StreamWriter streamWriter = System.IO.File.CreateText(sSetupFileDirectory + "\\" + sSilentFile))
			{
				// The parameter file is written in the setup file's folder and overwrites any
				// earlier one there.
				streamWriter.WriteLine("AUTOUPDATE=1");
				if (bResume) streamWriter.WriteLine("RESUME=1");
				streamWriter.Close();
			}

			//Setup-Paramter konfigurieren
			string sSetupFileParams = string.Empty;
			if (bSilent)
			{
				sSetupFileParams = "/S /M=" + sSilentFile;
			}
			else
			{
				string sInstallLogFileName = "INSTALL_{0}.LOG";
				if (iUpdateArt == 1)
				{
					sInstallLogFileName = "INSTALL_PROG_{0}.LOG";
				}
				else if (iUpdateArt == 2)
				{
					sInstallLogFileName = "INSTALL_DB_{0}.LOG";
				}
				// For example, updateArt 2 gives INSTALL_DB_ followed by ddMMyyyy_HHmmss and .LOG.
				// The name has no folder part.
				sInstallLogFileName = string.Format(sInstallLogFileName, System.DateTime.Now.ToString("ddMMyyyy_HHmmss"));
				// Windows Installer-style switches: no user interface, verbose logging to the file
				// above, no reboot, followed by the public properties.
				sSetupFileParams = "/qn /L*V " + sInstallLogFileName + " /norestart " + sMSIArgs;
			}

			Process setup = new Process();
			ProcessStartInfo processStartInfo = new ProcessStartInfo(sSetupFile, sSetupFileParams);
			// The working directory is set to the setup file's folder, alongside parameter.txt.
			processStartInfo.WorkingDirectory = sSetupFileDirectory;
			setup.StartInfo = processStartInfo;
			try
			{
				setup.Start();
				// When resuming, the method returns straight away with the in-progress status, and
				// parameter.txt is left for the running setup.
				if (bResume)
				{
					/* Rückgabe "Hauptinstallation gestartet" */
					sInstallUpdateResponse = "<InstallUpdateResult>"
						+ "<status>" + Convert.ToInt32(enumAutoupdatestatus.ProgrammInstallationInProgress).ToString() + "</status>"
						+ "<error/>"
						+ "</InstallUpdateResult>";

				}
				else
				{
					// Returns once setup exits or iTimeout milliseconds pass, whichever comes
					// first.
					setup.WaitForExit(iTimeout);
					if (!setup.HasExited)
					{
						// A responsive process is asked to close its main window, anything else is
						// killed. Either way the reply reports failure without waiting to see
						// whether it exits.
						if (setup.Responding)
						{
							setup.CloseMainWindow();
						}
						else
						{
							setup.Kill();
						}

						sInstallUpdateResponse = "<InstallUpdateResult>"
							+ "<status>" + Convert.ToInt32(enumAutoupdatestatus.InstallationNichtErfolgreich).ToString() + "</status>"
							+ "<error>[" + ServiceName + ".InstallUpdate] SetupFile: '" + SecurityElement.Escape(sSetupFile) + "' hat sich innerhalb des Timeouts von " + iTimeout.ToString() + " Milli-Sekunden nicht beendet</error>"
							+ "</InstallUpdateResult>";
					}
					else if (setup.ExitCode == 0)
					{
						// Exit code 0 is the only value treated as success.
						sInstallUpdateResponse = "<InstallUpdateResult>"
							+ "<status>" + Convert.ToInt32(enumAutoupdatestatus.InstallationErfolgreich).ToString() + "</status>"
							+ "<error/>"
							+ "</InstallUpdateResult>";
					}
					else
					{
						sInstallUpdateResponse = "<InstallUpdateResult>"
							+ "<status>" + Convert.ToInt32(enumAutoupdatestatus.InstallationNichtErfolgreich).ToString() + "</status>"
							+ "<error>[" + ServiceName + ".InstallUpdate] SetupFile: '" + SecurityElement.Escape(sSetupFile) + "'. Exit-Code: " + setup.ExitCode.ToString() + "</error>"
							+ "</InstallUpdateResult>";
					}
					// Only the waiting path deletes the parameter file. If an exception occurs
					// before this line, the file remains.
					System.IO.File.Delete(sSetupFileDirectory + "\\" + sSilentFile);
				}
			}
			catch (Exception exp)
			{
				sInstallUpdateResponse = "<InstallUpdateResult>"
					+ "<status>" + Convert.ToInt32(enumAutoupdatestatus.InstallationNichtErfolgreich).ToString() + "</status>"
					+ "<error>[" + ServiceName + ".InstallUpdate] " + SecurityElement.Escape(exp.ToString()) + "</error>"
					+ "</InstallUpdateResult>";
			}
			// Disposes the Process object only; a setup started with resume keeps running.
			setup.Dispose();

			return sInstallUpdateResponse;
		}
		/// <summary>
		/// bereinigt Resourcen
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			// 
			// Service1
			// 
			this.ServiceName = "Service1";
		}
		/// <summary>
		/// die benötigte Designervariable. 
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Prefix for both the service name and the registry path; it is empty when the designer
		/// constructor is used.
		/// </summary>
		private string m_strApplication;
		/// <summary>
		/// Set by InitCommonAutoupdateDataDir on every tick and used afterwards as the folder for
		/// the reply file.
		/// </summary>
		private string m_strCommonAutoupdateDataDir;

		/// <summary>
		/// regelmässige Überprüfung auf eine AutoupdateServiceRequest
		/// </summary>
		private System.Timers.Timer m_tTimer;

		/// <summary>
		/// nach OnStop wird der Timer nicht wieder eingeschaltet
		/// </summary>
		private volatile bool m_bGestoppt;
	}
}
