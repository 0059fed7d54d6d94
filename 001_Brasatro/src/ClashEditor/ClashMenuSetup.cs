/*
 * Creates and removes the clash editor's AutoCAD customization macros and writes the icon bitmaps
 * those macros point to. InstallClashMacros finds or creates a macro group named "ClashEditor_3_0"
 * in the given menu group. It then calls LoadIcons to write embedded bitmap resources into
 * MenuIconFolder, and creates each macro with image paths built from that same folder. Every
 * created MenuMacro is kept in a static property, and RemoveClashMacros later hands those same
 * objects back to the group's Remove. MenuIconFolder must therefore be set before
 * InstallClashMacros runs, and removal depends on the properties having been filled by an earlier
 * install.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.Customization;

namespace ClashEditor
{
    /// <summary>
    /// All members are static, so every caller shares one set of macro references and one icon
    /// folder; a second install or removal overwrites or reads what the previous call left behind.
    /// </summary>
    static class ClashMenuSetup
    {
        internal static event MenuFolderEventHandler StateChanged;

        /// <summary>
        /// Stays null until LoadIcons first runs. LoadIcons then creates it and appends full file
        /// paths under the folder it was given.
        /// </summary>
        private static StringCollection _BitmapFiles=null;
        /// <summary>
        /// Public property to get the list of of bitmaps to load. 
        /// </summary>
        internal static StringCollection BitmapFiles
        {
            get { return _BitmapFiles; }
            set { _BitmapFiles = value; }
        }

        /// <summary>
        /// Both InstallClashMacros and RemoveClashMacros reassign this from a fresh lookup by name,
        /// so it reflects the menu group passed in the latest call. It is null whenever that lookup
        /// finds no group and creating a group does not succeed.
        /// </summary>
        private static MacroGroup _MacroList;
        /// <summary>
        /// List of all macros to be considered for managing
        /// </summary>
        internal static MacroGroup MacroList
        {
            get { return _MacroList; }
            set { _MacroList = value; }
        }

        private static MenuGroup _PlantMenuGroup;
        /// <summary>
        /// Reference to the menu group
        /// </summary>
        internal static MenuGroup PlantMenuGroup
        {
            get { return _PlantMenuGroup; }
            set { _PlantMenuGroup = value; }
        }

        /// <summary>
        /// Like the other macro properties below, this holds the object returned by CreateMenuMacro
        /// in InstallClashMacros. If that call throws a DuplicateContainerException, the property
        /// keeps its earlier value, null on first use. RemoveClashMacros passes the stored value to
        /// Remove as it stands.
        /// </summary>
        private static MenuMacro _ClashEditorShowMacro;
        /// <summary>
        /// MenuMacro to trigger the main interface
        /// </summary>
        internal static MenuMacro ClashEditorShowMacro
        {
            get { return _ClashEditorShowMacro; }
            set { _ClashEditorShowMacro = value; }
        }

        private static MenuMacro _ClashEditorRestoreViewMacro;
        /// <summary>
        /// MenuMacro to restore the main view of the CAD project
        /// </summary>
        internal static MenuMacro ClashEditorRestoreViewMacro
        {
            get { return _ClashEditorRestoreViewMacro; }
            set { _ClashEditorRestoreViewMacro = value; }
        }

        private static MenuMacro _ClashEditorPurgeMacro;
        /// <summary>
        /// MenuMacro to purge the last clash
        /// </summary>
        internal static MenuMacro ClashEditorPurgeMacro
        {
            get { return _ClashEditorPurgeMacro; }
            set { _ClashEditorPurgeMacro = value; }
        }

        private static MenuMacro _ClashEditorShowGlyphsMacro;
        /// <summary>
        /// MenuMacro to show the symbology used in the drawing
        /// </summary>
        internal static MenuMacro ClashEditorShowGlyphsMacro
        {
            get { return _ClashEditorShowGlyphsMacro; }
            set { _ClashEditorShowGlyphsMacro = value; }
        }

        private static MenuMacro _ClashEditorIsolateClashMacro;
        /// <summary>
        /// MenuMacro to isolate the current clash
        /// </summary>
        internal static MenuMacro ClashEditorIsolateClashMacro
        {
            get { return _ClashEditorIsolateClashMacro; }
            set { _ClashEditorIsolateClashMacro = value; }
        }

        private static MenuMacro _ClashEditorSingleViewportMacro;
        /// <summary>
        /// MenuMacro to show/hide the single viewport.
        /// </summary>
        internal static MenuMacro ClashEditorSingleViewportMacro
        {
            get { return _ClashEditorSingleViewportMacro; }
            set { _ClashEditorSingleViewportMacro = value; }
        }

        private static MenuMacro _ClashEditorLoadConfig;
        /// <summary>
        /// MenuMacro to load a configuration
        /// </summary>
        internal static MenuMacro ClashEditorLoadConfig
        {
            get { return _ClashEditorLoadConfig; }
            set { _ClashEditorLoadConfig = value; }
        }

        /// <summary>
        /// InstallClashMacros assigns a created macro only when debug mode is on, and explicitly
        /// sets null in the other branch.
        /// </summary>
        private static MenuMacro _ClashAddinConfig;
        /// <summary>
        /// MenuMacro to configure the add-in
        /// </summary>
        internal static MenuMacro ClashAddinConfig
        {
            get { return _ClashAddinConfig; }
            set { _ClashAddinConfig = value; }
        }

        private static MenuMacro _ClashEditorExportConfig;
        /// <summary>
        /// MenuMacro to save the current configuration to an external file
        /// </summary>
        internal static MenuMacro ClashEditorExportConfig
        {
            get { return _ClashEditorExportConfig; }
            set { _ClashEditorExportConfig = value; }
        }

        private static MenuMacro _ClashEditorNewConfig;
        /// <summary>
        /// MenuMacro to add configuration
        /// </summary>
        internal static MenuMacro ClashEditorNewConfig
        {
            get { return _ClashEditorNewConfig; }
            set { _ClashEditorNewConfig = value; }
        }

        private static MenuMacro _HelpMacro;
        /// <summary>
        /// MenuMacro to get help regarding the application itself
        /// </summary>
        internal static MenuMacro HelpMacro
        {
            get { return _HelpMacro; }
            set { _HelpMacro = value; }
        }

        private static MenuMacro _AboutMacro;
        /// <summary>
        /// MenuMacro to launch the about box
        /// </summary>
        internal static MenuMacro AboutMacro
        {
            get { return _AboutMacro; }
            set { _AboutMacro = value; }
        }

        private static MenuMacro _ManageMacro;
        /// <summary>
        /// MenuMacro to manage the application and its data
        /// </summary>
        internal static MenuMacro ManageMacro
        {
            get { return _ManageMacro; }
            set { _ManageMacro = value; }
        }

        private static MenuMacro _RegistrationMacro;
        /// <summary>
        /// MenuMacro to manage the registration status
        /// </summary>
        internal static MenuMacro RegistrationMacro
        {
            get { return _RegistrationMacro; }
            set { _RegistrationMacro = value; }
        }

        private static MenuMacro _CheckForUpdatesMacro;
        /// <summary>
        /// MenuMacro to check for updates
        /// </summary>
        internal static MenuMacro CheckForUpdatesMacro
        {
            get { return _CheckForUpdatesMacro; }
            set { _CheckForUpdatesMacro = value; }
        }

        /// <summary>
        /// Only RemoveClashMacros sets this, to true, and only after every Remove call in its
        /// sequence has returned. No code in this class sets it back to false.
        /// </summary>
        private static bool _ContentsChanged=false;
        /// <summary>
        /// Flag to determine if any buttons were changed
        /// </summary>
        internal static bool ContentsChanged
        {
            get { return _ContentsChanged; }
            set { _ContentsChanged = value; }
        }

        /// <summary>
        /// The file names are appended to this value by plain concatenation, with no separator
        /// added. It must therefore end with a path separator, for example "icons\" +
        /// "SOLROLIA_16_ABOUT.bmp" gives "icons\SOLROLIA_16_ABOUT.bmp".
        /// </summary>
        private static string menuIconFolder;

        /// <summary>
        /// Path to icons used for the menu and button imaging.
        /// </summary>
        internal static string MenuIconFolder
        {
            get { return menuIconFolder; }
            set { menuIconFolder = value; }
        }

        /// <summary>
        /// Search for all existing Timeline menu items
        /// </summary>
        /// <param name="mg">The menu group to search within</param>
        /// <returns>Boolean true means at least one item has been found</returns>
        internal static bool HasClashMacros(MenuGroup mg)
        {
            // this function will search the provided menu group for any of the existing Timeline controls
            // If any are found, it will return true.
            bool blnResult = false;

            // The lookup is by the fixed group name that InstallClashMacros uses when it creates
            // the group.
            MacroGroup mg2 = mg.FindMacroGroup("ClashEditor_3_0");

            // A menu group that has no such macro group counts as having no clash macros, so the
            // loop below never runs.
            if(mg2==null)
            {
                return false;
            }

            // The loop never breaks early. The result is true as soon as any element ID matches
            // and stays true after that. The ID ACTBMP_SOLROLIA_ACLASHCNFG, used for the debug-only
            // macro, is not listed here, so a group containing only that macro yields false.
            foreach (MenuMacro mm in mg2.MenuMacros)
            {
                // A C# switch on a string uses exact, case-sensitive equality. An element ID that
                // differs only in letter case does not match. Each listed ID is the same string
                // passed as the third argument to one of the CreateMenuMacro calls in
                // InstallClashMacros. For example, a group holding one macro with ID
                // "ACTBMP_SOLROLIA_HELP" and any number of unrelated macros yields true.
                switch (mm.ElementID)
                {
                    case "ACTBMP_SOLROLIA_MORPHOSHOW":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_RESETVIEW":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_PURGECLASH":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_LOADCONFIG":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_EXPORTCONFIG":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_NEWCONFIG":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_ABOUT":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_HELP":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_SINGLEWINDOW":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_SHOWGLYPH":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_ISOLATECLASH":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_REG":
                        blnResult = true;
                        break;

                    case "ACTBMP_SOLROLIA_CHECKFORUPDATES":
                        blnResult = true;
                        break;
                }
            }

            // False is returned both when the group exists but is empty and when none of its
            // element IDs is in the list.
            return blnResult;

        }

        internal static void ResetState()
        {
        }

        /// <summary>
        /// Method to get rid of all buttons and points to them
        /// </summary>
        /// <param name="mg">The Menu Group to remove the macro group from.</param>
        internal static void RemoveClashMacros(MenuGroup mg)
        {
            // The group is looked up again from the menu group passed in, instead of reusing the
            // stored MacroList. Removal therefore acts on this menu group's macro group even if an
            // earlier call pointed MacroList elsewhere.
            MacroList = mg.FindMacroGroup("ClashEditor_3_0");
            // The try covers the whole sequence. The first exception, such as the
            // NullReferenceException raised when the lookup returned null, ends it at that point
            // and is discarded by the empty catch. Macros later in the order stay in the group,
            // and ContentsChanged is left unchanged.
            try
            {
                // Each Remove receives the reference stored by the last install, so the objects
                // being removed are the ones created earlier in the session.
                MacroList.MenuMacros.Remove(ClashEditorShowMacro);
                MacroList.MenuMacros.Remove(ClashEditorRestoreViewMacro);
                MacroList.MenuMacros.Remove(ClashEditorPurgeMacro);
                MacroList.MenuMacros.Remove(ClashEditorLoadConfig);
                MacroList.MenuMacros.Remove(ClashEditorExportConfig);
                MacroList.MenuMacros.Remove(ClashEditorNewConfig);
                MacroList.MenuMacros.Remove(ClashEditorIsolateClashMacro);
                MacroList.MenuMacros.Remove(ClashEditorSingleViewportMacro);
                MacroList.MenuMacros.Remove(ClashEditorShowGlyphsMacro);
                MacroList.MenuMacros.Remove(RegistrationMacro);
                MacroList.MenuMacros.Remove(CheckForUpdatesMacro);
                MacroList.MenuMacros.Remove(ClashAddinConfig);
                MacroList.MenuMacros.Remove(AboutMacro);
                MacroList.MenuMacros.Remove(HelpMacro);
                MacroList.MenuMacros.Remove(ManageMacro);
                // Reached only when all fifteen Remove calls above have returned without throwing.
                ContentsChanged = true;
            }
            catch { }
        }

        /// <summary>
        /// InstallClashMacros
        /// </summary>
        /// <param name="mg">MenuGroup</param>
        /// <param name="blnDebugMode">Is the add-in to be run in debug mode?</param>
        internal static void InstallClashMacros(MenuGroup mg, bool blnDebugMode)
        {
            // Creation is guarded by this lookup. When the group already exists in the given menu
            // group, the method returns without creating, changing or re-saving anything, so a
            // repeated install with the same menu group has no effect.
            MacroList = mg.FindMacroGroup("ClashEditor_3_0");
            if (MacroList == null)
            {
                // The new group is created with mg as its parent. An exception from the
                // constructor is discarded, and MacroList then keeps the null returned by the
                // lookup.
                try
                {
                    MacroList = new MacroGroup("ClashEditor_3_0", mg);
                }
                catch { }


                // only create menu contents if HasClashMacros returned false
                if (!HasClashMacros(mg))
                {
                    // The icon files are written before any macro is created. Each macro below
                    // records the paths of these files for its small and large image, and building
                    // those paths relies on menuIconFolder ending with a separator.
                    LoadIcons(menuIconFolder);

                    // Each creation has its own try block. A DuplicateContainerException for one
                    // macro leaves its property unchanged and lets the following creations still
                    // run. Exceptions of any other type are not caught here and propagate out of
                    // InstallClashMacros.
                    try
                    {
                        // The sixth and seventh arguments are the small and large image paths.
                        // Here both point to the same 16-pixel file, which LoadIcons writes under
                        // that exact name.
                        ClashEditorShowMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.MorphoShow",
                            "ClashEditorShow_3_0",
                            "ACTBMP_SOLROLIA_MORPHOSHOW",
                            "Clash Editor Show",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_SHOW.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_16_SHOW.bmp",
                        "CMSA_TLCL_SHOW ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }
                    try
                    {
                        // The third string, "ACTBMP_SOLROLIA_RESETVIEW", is one of the IDs that
                        // HasClashMacros treats as proof that the clash macros are present.
                        ClashEditorRestoreViewMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.ViewRestore",
                            "ClashEditorRestoreView_3_0",
                            "ACTBMP_SOLROLIA_RESETVIEW",
                            "Restore MD Model View",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_RESETVIEW.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_16_RESETVIEW.bmp",
                            "CMSA_TLCL_RESTOREVIEW ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }

                    try
                    {
                        // The images are a 16-pixel and a 32-pixel file. With menuIconFolder set
                        // to "icons\", the small path is
                        // "icons\SOLROLIA_TLCL_16_ISOLATECLASH.bmp", which matches the name
                        // LoadIcons writes.
                        ClashEditorIsolateClashMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.ViewRestore",
                            "IsolateClash_3_0",
                            "ACTBMP_SOLROLIA_ISOLATECLASH",
                            "Isolate Current Clash",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_ISOLATECLASH.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_32_ISOLATECLASH.bmp",
                            "CMSA_TLCL_ISOLATION  ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }

                    try
                    {
                        // The single viewport macro uses the 16- and 32-pixel SINGLEVIEWPORT files
                        // that LoadIcons writes, and its third string is the SINGLEWINDOW ID that
                        // HasClashMacros looks for.
                        ClashEditorSingleViewportMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.ViewRestore",
                            "SingleViewport_3_0",
                            "ACTBMP_SOLROLIA_SINGLEWINDOW",
                            "Toggle Single Viewport",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_SINGLEVIEWPORT.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_32_SINGLEVIEWPORT.bmp",
                            "CMSA_TLCL_SINGLEVIEWPORT ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }

                    try
                    {
                        // The purge macro's images come from the PURGE resources, which are the
                        // first ones LoadIcons writes in its saving block.
                        ClashEditorPurgeMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.Purger",
                            "Purger_3_0",
                            "ACTBMP_SOLROLIA_PURGECLASH",
                            "Purge Last Clash",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_PURGE.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_32_PURGE.bmp",
                            "CMSA_TLCL_PURGE ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }
                    try
                    {
                        // The loaded-configuration macro uses the LOADCONFIG bitmaps. Its element
                        // ID is in the list that HasClashMacros checks.
                        ClashEditorLoadConfig = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.ViewRestore",
                            "LoadConfig_3_0",
                            "ACTBMP_SOLROLIA_LOADCONFIG",
                            "Load Timeline Configuration",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_LOADCONFIG.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_32_LOADCONFIG.bmp",
                            "CMSA_TLCL_LOADCONFIG ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }

                    // The add-in configuration macro is created only in debug mode. Its images are
                    // the TL-prefixed ADDIN_CONFIG files, which LoadIcons writes in every mode.
                    if (blnDebugMode)
                    {
                        try
                        {
                            ClashAddinConfig = MacroList.CreateMenuMacro
                                ("ClashEditor_3_0.ViewRestore",
                                "AddinConfig_3_0",
                                "ACTBMP_SOLROLIA_ACLASHCNFG",
                                "Configure AutoClashIdentifier",
                                MacroType.Any,
                                menuIconFolder + "SOLROLIA_TL_16_ADDIN_CONFIG.bmp",
                                menuIconFolder + "SOLROLIA_TL_32_ADDIN_CONFIG.bmp",
                                "CMSA_TLCL_SETTINGS ");
                        }
                        catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }
                    }
                    else
                    {
                        // Clearing the property here keeps a macro reference from an earlier
                        // debug-mode install from surviving into a non-debug install.
                        ClashAddinConfig = null;
                    }

                    try
                    {
                        // The NEWCONFIG macro takes its small and large images from the NEWCONFIG
                        // bitmaps written by LoadIcons.
                        ClashEditorNewConfig = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.ViewRestore",
                            "NewConfig_3_0",
                            "ACTBMP_SOLROLIA_NEWCONFIG",
                            "New Timeline Configuration",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_NEWCONFIG.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_32_NEWCONFIG.bmp",
                            "CMSA_TLCL_NEWCONFIG ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }
                    try
                    {
                        // The export macro's images are the EXPORTCONFIG 16- and 32-pixel files.
                        // Its element ID is one of those HasClashMacros recognises.
                        ClashEditorExportConfig = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.ViewRestore",
                            "ExportConfig_3_0",
                            "ACTBMP_SOLROLIA_EXPORTCONFIG",
                            "New Timeline Configuration",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_EXPORTCONFIG.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_32_EXPORTCONFIG.bmp",
                            "CMSA_TLCL_EXPORTCONFIG ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }
                    try
                    {
                        // Like the show macro, this passes the same 16-pixel GLYPH file as both
                        // the small and the large image.
                        ClashEditorShowGlyphsMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.ViewRestore",
                            "ClashEditorShowGlyphs_3_0",
                            "ACTBMP_SOLROLIA_SHOWGLYPH",
                            "Restore MD Model View",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_GLYPH.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_16_GLYPH.bmp",
                            "CMSA_TLCL_SHOWGLYPHS ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }

                    try
                    {
                        // The help images are saved by LoadIcons from resources named without the
                        // TLCL part, but under TLCL file names, so these paths match what is
                        // written.
                        HelpMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.MainHelp",
                            "ClashEditorHelp_3_0",
                            "ACTBMP_SOLROLIA_HELP",
                            "Help",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_HELP.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_32_HELP.bmp",
                            "CMSA_TLCL_HELP ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }

                    try
                    {
                        // The about images have no TLCL part in either the resource name or the
                        // written file name. The paths here follow that naming.
                        AboutMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.About",
                            "ClashEditorAbout_3_0",
                            "ACTBMP_SOLROLIA_ABOUT",
                            "About ...",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_16_ABOUT.bmp",
                            menuIconFolder + "SOLROLIA_32_ABOUT.bmp",
                            "CMSA_TLCL_ABOUT ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }

                    try
                    {
                        // The REG bitmaps that this macro points to are written by the saving
                        // block of LoadIcons, although the first block of LoadIcons does not add
                        // their paths to BitmapFiles.
                        RegistrationMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.Registration",
                            "ClashEditorReg_3_0",
                            "ACTBMP_SOLROLIA_REG",
                            "ACTBMP_SOLROLIA_REG",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_16_REG.bmp",
                            menuIconFolder + "SOLROLIA_32_REG.bmp",
                            "CMSA_TLCL_REG ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }

                    try
                    {
                        // The update-check images are written by LoadIcons from the CMSA_16_CKUPD
                        // and CMSA_32_CKUPD resources into files with the TLCL prefix, matching
                        // the paths used here.
                        CheckForUpdatesMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.Manage",
                            "ClashEditorCheckForUpdates_3_0",
                            "ACTBMP_SOLROLIA_CHECKFORUPDATES",
                            "Check for Updates...",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_CKUPD.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_32_CKUPD.bmp",
                            "CMSA_TLCL_CHECKUPDATE ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }

                    try
                    {
                        CheckForUpdatesMacro = MacroList.CreateMenuMacro
                            ("ClashEditor_3_0.Manage",
                            "ClashEditorCheckForUpdates_3_0",
                            "ACTBMP_SOLROLIA_CHECKFORUPDATES",
                            "Check for Updates...",
                            MacroType.Any,
                            menuIconFolder + "SOLROLIA_TLCL_16_CKUPD.bmp",
                            menuIconFolder + "SOLROLIA_TLCL_32_CKUPD.bmp",
                            "CMSA_TLCL_CHECKUPDATE ");
                    }
                    catch (Autodesk.AutoCAD.Customization.DuplicateContainerException exc1) { }
                }
            }
        }

        /// <summary>
        /// Call initially to load the bitmaps from the plugin folder into a collection to extract from.
        /// </summary>
        /// <param name="strIconFolderPath">The folder to write the 16 and 32 pixel BMP files to.</param>
        private static void LoadIcons(string strIconFolderPath)
        {
            // The path list and the file writes are in separate try blocks. A failure while
            // building the list does not stop the bitmaps from being written, and a failed write
            // does not undo the list.
            try
            {
                // The collection is created lazily on the first call. Later calls append to the
                // existing collection rather than replacing it, so its size grows with each call.
                if (BitmapFiles == null)
                {
                    BitmapFiles = new StringCollection();
                }
                // Most icons get three paths: a 16-pixel file, a 16-pixel _CUI file and a 32-pixel
                // file. The about, update-check, help and add-in configuration icons get only the
                // 16- and 32-pixel files. With the folder "icons\", this first entry becomes
                // "icons\SOLROLIA_TLCL_16_RESETVIEW.bmp".
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_RESETVIEW.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_RESETVIEW_CUI.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_RESETVIEW.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_GLYPH.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_GLYPH_CUI.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_GLYPH.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_ISOLATECLASH.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_ISOLATECLASH_CUI.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_ISOLATECLASH.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_SINGLEVIEWPORT.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_SINGLEVIEWPORT_CUI.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_SINGLEVIEWPORT.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_LOADCONFIG.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_LOADCONFIG_CUI.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_LOADCONFIG.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_NEWCONFIG.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_NEWCONFIG_CUI.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_NEWCONFIG.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_EXPORTCONFIG.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_EXPORTCONFIG_CUI.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_EXPORTCONFIG.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_PURGE.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_PURGE_CUI.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_PURGE.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_SHOW.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_SHOW_CUI.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_SHOW.bmp");
                // From here the files have no _CUI variant, and the about names carry no TLCL
                // part, in line with the paths InstallClashMacros uses for those macros.
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_16_ABOUT.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_32_ABOUT.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_CKUPD.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_CKUPD.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_16_HELP.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TLCL_32_HELP.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TL_16_ADDIN_CONFIG.bmp");
                BitmapFiles.Add(strIconFolderPath + "SOLROLIA_TL_32_ADDIN_CONFIG.bmp");
            }
            catch { }

            // The writes run in order, and the first exception ends the block. Every bitmap after
            // the failing one is then left unwritten, while the macros created afterwards still
            // refer to its path.
            try
            {
                // Each embedded CMSA resource is saved under the SOLROLIA file name that the
                // macros and BitmapFiles use, always in the folder passed to this method.
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_PURGE,
                    strIconFolderPath + "SOLROLIA_TLCL_16_PURGE.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_PURGE_CUI,
                    strIconFolderPath + "SOLROLIA_TLCL_16_PURGE_CUI.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_32_PURGE,
                    strIconFolderPath + "SOLROLIA_TLCL_32_PURGE.bmp");
                // The SHOW files written here are the single 16-pixel image that the show macro
                // uses for both of its image slots, plus the _CUI and 32-pixel variants.
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_SHOW,
                    strIconFolderPath + "SOLROLIA_TLCL_16_SHOW.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_SHOW_CUI,
                    strIconFolderPath + "SOLROLIA_TLCL_16_SHOW_CUI.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_32_SHOW,
                    strIconFolderPath + "SOLROLIA_TLCL_32_SHOW.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_RESETVIEW,
                    strIconFolderPath + "SOLROLIA_TLCL_16_RESETVIEW.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_RESETVIEW_CUI,
                    strIconFolderPath + "SOLROLIA_TLCL_16_RESETVIEW_CUI.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_32_RESETVIEW,
                    strIconFolderPath + "SOLROLIA_TLCL_32_RESETVIEW.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_NEWCONFIG,
                    strIconFolderPath + "SOLROLIA_TLCL_16_NEWCONFIG.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_NEWCONFIG_CUI,
                    strIconFolderPath + "SOLROLIA_TLCL_16_NEWCONFIG_CUI.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_32_NEWCONFIG,
                    strIconFolderPath + "SOLROLIA_TLCL_32_NEWCONFIG.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_LOADCONFIG,
                    strIconFolderPath + "SOLROLIA_TLCL_16_LOADCONFIG.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_LOADCONFIG_CUI,
                    strIconFolderPath + "SOLROLIA_TLCL_16_LOADCONFIG_CUI.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_32_LOADCONFIG,
                    strIconFolderPath + "SOLROLIA_TLCL_32_LOADCONFIG.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_EXPORTCONFIG,
                    strIconFolderPath + "SOLROLIA_TLCL_16_EXPORTCONFIG.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_EXPORTCONFIG_CUI,
                    strIconFolderPath + "SOLROLIA_TLCL_16_EXPORTCONFIG_CUI.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_32_EXPORTCONFIG,
                    strIconFolderPath + "SOLROLIA_TLCL_32_EXPORTCONFIG.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_ISOLATECLASH,
                    strIconFolderPath + "SOLROLIA_TLCL_16_ISOLATECLASH.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_ISOLATECLASH_CUI,
                    strIconFolderPath + "SOLROLIA_TLCL_16_ISOLATECLASH_CUI.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_32_ISOLATECLASH,
                    strIconFolderPath + "SOLROLIA_TLCL_32_ISOLATECLASH.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_SINGLEVIEWPORT,
                    strIconFolderPath + "SOLROLIA_TLCL_16_SINGLEVIEWPORT.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_SINGLEVIEWPORT_CUI,
                    strIconFolderPath + "SOLROLIA_TLCL_16_SINGLEVIEWPORT_CUI.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_32_SINGLEVIEWPORT,
                    strIconFolderPath + "SOLROLIA_TLCL_32_SINGLEVIEWPORT.bmp");
                // The GLYPH resources are saved under TLCL names, matching the 16-pixel path that
                // the glyph macro uses for both its images.
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_GLYPH,
                    strIconFolderPath + "SOLROLIA_TLCL_16_GLYPH.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_16_GLYPH_CUI,
                    strIconFolderPath + "SOLROLIA_TLCL_16_GLYPH_CUI.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TLCL_32_GLYPH,
                    strIconFolderPath + "SOLROLIA_TLCL_32_GLYPH.bmp");
                // The about resources keep their short names, so the files become
                // SOLROLIA_16_ABOUT.bmp and SOLROLIA_32_ABOUT.bmp with no TLCL part.
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_16_ABOUT,
                    strIconFolderPath + "SOLROLIA_16_ABOUT.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_32_ABOUT,
                    strIconFolderPath + "SOLROLIA_32_ABOUT.bmp");
                // These update-check resources have no TLCL in their names but are written to
                // TLCL-prefixed files, which are the paths the update-check macro refers to.
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_16_CKUPD,
                    strIconFolderPath + "SOLROLIA_TLCL_16_CKUPD.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_32_CKUPD,
                    strIconFolderPath + "SOLROLIA_TLCL_32_CKUPD.bmp");
                // The help bitmaps follow the same renaming. A resource without TLCL is saved to a
                // file whose name contains TLCL, as the help macro expects.
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_16_HELP,
                     strIconFolderPath + "SOLROLIA_TLCL_16_HELP.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_32_HELP,
                     strIconFolderPath + "SOLROLIA_TLCL_32_HELP.bmp");
                // The registration bitmaps are saved under short names without TLCL, matching the
                // paths of the registration macro.
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_16_REG,
                     strIconFolderPath + "SOLROLIA_16_REG.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_32_REG,
                     strIconFolderPath + "SOLROLIA_32_REG.bmp");
                // The add-in configuration bitmaps are written in every mode, even though
                // InstallClashMacros creates the macro that uses them only in debug mode.
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TL_16_ADDIN_CONFIG,
                     strIconFolderPath + "SOLROLIA_TL_16_ADDIN_CONFIG.bmp");
                ImageHelper.SaveBitmap(Brasatro.Talsavio.CMSGlobal.Properties.Resources.CMSA_TL_32_ADDIN_CONFIG,
                     strIconFolderPath + "SOLROLIA_TL_32_ADDIN_CONFIG.bmp");
            }
            catch { }
        }
    }
}
