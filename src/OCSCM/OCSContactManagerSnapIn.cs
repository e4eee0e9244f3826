/*
 * Sets up the MMC snap-in: its class attributes give the console registration and the About
 * resources, and its constructor fills the shared small and large image lists before creating the
 * root scope node. Every scope and result node picks its icon by index into these lists.
 */
namespace OCSCM
{
    using System;
    using System.CodeDom.Compiler;
    using System.Drawing;
    using Microsoft.ManagementConsole;
    using Action = Microsoft.ManagementConsole.Action;

    /// <summary>
    /// Represents a custom SnapIn.
    /// </summary>
    [SnapInSettings("{5104509F-C125-41a8-BF46-68D84062EF6D}",
        DisplayName = "OCS Contact Manager",
        Description = "OCS  CM ")]

    [SnapInAbout("Resource-en.dll", ApplicationBaseRelative = true, DisplayNameId = 101, DescriptionId = 102, VendorId = 103, VersionId = 104,
        IconId = 110, LargeFolderBitmapId = 111, SmallFolderBitmapId = 112, SmallFolderSelectedBitmapId = 112,
        FolderBitmapsColorMask = 0xFF00)]
    public class OCSContactManagerSnapIn : SnapIn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OCSContactManagerSnapIn"/> class.
        /// </summary>
        public OCSContactManagerSnapIn()
        {
            InitializeIcons();
            // The root node's constructor checks administrator membership and, when that passes,
            // the domain and OCS server before adding its child nodes.
            RootNode = new RootNodeScopeNode();
            
        }

        /// <summary>
        /// Initialize icons
        /// </summary>
        private void InitializeIcons()
        {
            SmallImages.TransparentColor = Color.FromArgb(0, 255, 0); // lime

            // Nodes pick icons by index here (root 0, contact list 1, group 2, contact 3,
            // unassigned 4, unmanaged user 5, configuration 6), so the strips must keep this
            // order.
            SmallImages.AddStrip(Resources.ocscm16);
            SmallImages.AddStrip(Resources.contactList16);
            SmallImages.AddStrip(Resources.group16);
            SmallImages.AddStrip(Resources.contact16);
            SmallImages.AddStrip(Resources.unmanaged16);
            SmallImages.AddStrip(Resources.UM_usr16);
            SmallImages.AddStrip(Resources.Config16);
            SmallImages.AddStrip(Resources.ConfigItems16);
            SmallImages.AddStrip(Resources.search_icon);
            SmallImages.AddStrip(Resources.assign);
            SmallImages.AddStrip(Resources.reassign);
            SmallImages.AddStrip(Resources.move);


            // Only the first eight strips have large versions, so the search, assign, reassign and
            // move icons exist at small size only.
            LargeImages.TransparentColor = Color.FromArgb(0, 255, 0);
            LargeImages.AddStrip(Resources.ocscm32);
            LargeImages.AddStrip(Resources.contactList32);
            LargeImages.AddStrip(Resources.group32);
            LargeImages.AddStrip(Resources.contact32);
            LargeImages.AddStrip(Resources.unmanaged32);
            LargeImages.AddStrip(Resources.UM_usr32);
            LargeImages.AddStrip(Resources.Config32);
            LargeImages.AddStrip(Resources.ConfigItems32);

        }


      

    }
}
