namespace SupremoCS.Common
{
    public class InstalledApplication
    {
        private string name;
        private string path;
        private string iconPath;
        private string version;

        public string Name
        {
            get => name;
            set => name = value;
        }

        public string Path
        {
            get => path;
            set => path = value;
        }

        public string IconPath
        {
            get => iconPath;
            set => iconPath = value;
        }

        public string Version
        {
            get => version;
            set => version = value;
        }
    }
}
