using System.ComponentModel;
using System.Configuration.Install;

namespace AutoupdateServiceClient
{
    // Hinweis: Sie können mit dem Befehl "Umbenennen" im Kontextmenü den Klassennamen "ProjectInstaller" ändern.
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        /// <summary>
        /// The installed service name must equal the application name plus ".Autoupdate-Service".
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
