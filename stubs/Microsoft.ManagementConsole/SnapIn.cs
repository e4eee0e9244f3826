// Stand-in for the management console SDK (Microsoft.ManagementConsole.dll): the host program is not
// on these machines and no registry serves its SDK, so this holds only the members the snap-in calls.
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Drawing;

namespace Microsoft.ManagementConsole
{
    /// <summary>The snap-in base class; the console creates one and shows its RootNode.</summary>
    public abstract class SnapIn
    {
        // The snap-in being built: its nodes read SnapIn (and so Console) inside its constructor.
        internal static SnapIn Current;

        protected SnapIn()
        {
            Current = this;
            Console = new Advanced.Console();
            SmallImages = new SnapInImageList();
            LargeImages = new SnapInImageList();
        }

        public ScopeNode RootNode { get; set; }
        public Advanced.Console Console { get; private set; }
        public SnapInImageList SmallImages { get; private set; }
        public SnapInImageList LargeImages { get; private set; }
    }

    /// <summary>Images the nodes refer to by index; a strip is a row of square images.</summary>
    public class SnapInImageList
    {
        public SnapInImageList()
        {
            Images = new List<Image>();
        }

        public Color TransparentColor { get; set; }
        public List<Image> Images { get; private set; }

        public void AddStrip(Bitmap strip)
        {
            for (int x = 0; x + strip.Height <= strip.Width; x += strip.Height)
                Images.Add(strip.Clone(new Rectangle(x, 0, strip.Height, strip.Height), strip.PixelFormat));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; private set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInAboutAttribute : Attribute
    {
        public SnapInAboutAttribute(string resourceModule)
        {
            ResourceModule = resourceModule;
        }

        public string ResourceModule { get; private set; }
        public bool ApplicationBaseRelative { get; set; }
        public int DisplayNameId { get; set; }
        public int DescriptionId { get; set; }
        public int VendorId { get; set; }
        public int VersionId { get; set; }
        public int IconId { get; set; }
        public int LargeFolderBitmapId { get; set; }
        public int SmallFolderBitmapId { get; set; }
        public int SmallFolderSelectedBitmapId { get; set; }
        public int FolderBitmapsColorMask { get; set; }
    }

    /// <summary>The real one registers the snap-in with the console; this one installs nothing.</summary>
    public class SnapInInstaller : Installer
    {
    }
}
