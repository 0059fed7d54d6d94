/*
 * Adds the add-in's entries to AutoCAD's customization (CUI) files and removes them again. It
 * opens the main customization file, whose path comes from a system variable, and opens or creates
 * a partial file in that same folder. Into that file it writes a macro group, a pull-down menu
 * with a submenu, two toolbars and their workspace toolbar entries. All state sits in static
 * fields, so LoadCustomization (run by InstallClashMenu, or lazily by IsPartialCuiLoaded) must
 * come before the members that read clashSection or mainSection. Most query properties turn lookup
 * failures into false, while changing methods write progress to the active editor and return
 * success as a bool.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.ApplicationServices;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ClashEditor
{
    internal class CuiMenuManager
    {
		#region Properties:
		/// <summary>
		/// Workspace read from the main section by InstallClashMenu, using the name held in system
		/// variable 5593; the two workspace toolbars are added to it.
		/// </summary>
		private static Autodesk.AutoCAD.Customization.Workspace curWorkSpace;
		private static string reservedText = "";
		internal static Autodesk.AutoCAD.Customization.Workspace CurWorkSpace { get => curWorkSpace; set => curWorkSpace = value; }
		private static Autodesk.AutoCAD.Customization.WorkspaceToolbar clashViewWSToolbar;
		internal static Autodesk.AutoCAD.Customization.WorkspaceToolbar ClashViewWSToolbar { get => clashViewWSToolbar; set => clashViewWSToolbar = value; }
		private static Autodesk.AutoCAD.Customization.WorkspaceToolbar clashConfigWSToolbar;
		internal static Autodesk.AutoCAD.Customization.WorkspaceToolbar ClashConfigWSToolbar { get => clashConfigWSToolbar; set => clashConfigWSToolbar = value; }
		/// <summary>
		/// The partial customization file for the add-in, opened or created by LoadCustomization;
		/// menus, toolbars and the macro group are added to and removed from its MenuGroup.
		/// </summary>
		private static Autodesk.AutoCAD.Customization.CustomizationSection clashSection;
		/// <summary>
		/// Section that ClashMenuMacros searches for the macro group; no member shown here assigns
		/// it, so it can still be null when ClashMenuMacros runs.
		/// </summary>
		private static Autodesk.AutoCAD.Customization.CustomizationSection macroSection;
		private static Autodesk.AutoCAD.Customization.CustomizationElement customizationElement;
		private static Autodesk.AutoCAD.ApplicationServices.Document activeDocument;
		internal static Autodesk.AutoCAD.ApplicationServices.Document ActiveDocument { get => activeDocument; set => activeDocument = value; }
		private static string mainCuiFile;
		internal static string MenuFileDirectory { get => menuFileDirectory; set => menuFileDirectory = value; }
		/// <summary>
		/// The main customization file, loaded from the path in system variable 5115 joined to
		/// resource string 5132; the partial file is removed from it, and it holds the workspace.
		/// </summary>
		private static Autodesk.AutoCAD.Customization.CustomizationSection mainSection;
		private static Autodesk.AutoCAD.Customization.PartialCuiFileCollection partialCuiFiles;
		internal static string MenuFile { get => menuFile; set => menuFile = value; }
		private static Autodesk.AutoCAD.Customization.Workspace workspace;
		private static Autodesk.AutoCAD.Customization.MenuGroup menuGroup;
		private static Autodesk.AutoCAD.Customization.Toolbar clashViewToolbar;
		private static Autodesk.AutoCAD.Customization.Toolbar clashConfigToolbar;
		/// <summary>
		/// Scans ClashMenuMacros in order and returns the first macro whose ElementID equals
		/// elementId, or null after the last one. If ClashMenuMacros is null, reading Count throws.
		/// That exception is logged with the id, the current index and the last macro checked, then
		/// rethrown.
		/// </summary>
		internal static Autodesk.AutoCAD.Customization.MenuMacro FindMacroById(string elementId)
		{
			int index = 0;
			Autodesk.AutoCAD.Customization.MenuMacro macro = null;
			try
			{
				index = 0;
				while (index < ClashMenuMacros.Count)
				{
					macro = ClashMenuMacros[index];
					if(macro.ElementID == elementId)
					{
						return macro;
					}
					index++;
				}
				return null;
			}
			catch (Exception ex)
			{
				ExceptionLogger.LogWithThreeValues(ex,elementId,index,macro);
				throw;
			}
		}
		
		private static string auxiliaryPath;
		private static string auxiliaryName;
		private static string menuFileDirectory;
		private static string menuFile;
		private static ImageHelper.AcadTheme autoCADTheme;
		internal static ImageHelper.AcadTheme AutoCADTheme { get => autoCADTheme; set => autoCADTheme = value; }
		private static Autodesk.AutoCAD.Customization.PopMenu mainPopMenu;
		private static bool menuIsEmpty;
		internal static bool MenuIsEmpty { get => menuIsEmpty; set => menuIsEmpty = value; }
		/// <summary>
		/// True when ClashMenuSetup finds the add-in macros in the partial file's menu group. Any
		/// failure gives false, including a null clashSection before LoadCustomization has run.
		/// </summary>
		internal static bool IsMenuGroupLoaded
		{
			get
			{
				bool result = false;
				try
				{
					try
					{
						result = ClashMenuSetup.HasClashMacros(clashSection.MenuGroup);
					}
					catch
					{
						result = false;
					}
					return result;
				}
				catch(Exception ex)
				{
					ExceptionLogger.LogWithValue(ex,result);
					throw;
				}
			}
		}
		/// <summary>
		/// Looks up the view toolbar by its alias (resource string 5004); a lookup failure counts
		/// as absent.
		/// </summary>
		internal static bool HasClashToolbar
		{
			get
			{
				bool result = false;
				try
				{
					try
					{
						result = clashSection.MenuGroup.Toolbars.FindToolbarWithAlias(ResourceStrings.GetString(5004)) != null;
					}
					catch
					{
						result = false;
					}
					return result;
				}
				catch(Exception ex)
				{
					ExceptionLogger.LogWithValue(ex,result);
					throw;
				}
			}
		}
		/// <summary>
		/// Finds the pull-down menu with alias 5053 and looks for an item that references resource
		/// string 5082. Each item is cast to PopMenuRef, so an item of another kind makes the cast
		/// throw, and the inner catch turns that into false. The outer handler only sees exceptions
		/// raised outside that block.
		/// </summary>
		internal static bool HasClashMenuEntry
		{
			get
			{
				Autodesk.AutoCAD.Customization.PopMenu popMenu = null;
				int index = 0;
				bool result = false;
				try
				{
					try
					{
						result = false;
						if (HasClashPopMenu)
						{
							popMenu = clashSection.MenuGroup.PopMenus.FindPopWithAlias(ResourceStrings.GetString(5053));
							index = 0;
							while (index < popMenu.PopMenuItems.Count)
							{
								if (((Autodesk.AutoCAD.Customization.PopMenuRef)popMenu.PopMenuItems[index]).MenuReference == ResourceStrings.GetString(5082))
								{
									result = true;
									break;
								}
								index++;
							}
						}
					}
					catch
					{
						result = false;
					}
					return result;
				}
				catch(Exception ex)
				{
					ExceptionLogger.LogWithThreeValues(ex,popMenu,index,result);
					throw;
				}
			}
		}
		internal static bool HasClashPopMenu
		{
			get
			{
				bool result = false;
				try
				{
					try
					{
						result = clashSection.MenuGroup.PopMenus.FindPopWithAlias(ResourceStrings.GetString(5053))
							!= null;
					}
					catch
					{
						result = false;
					}
					return result;
				}
				catch(Exception ex)
				{
					ExceptionLogger.LogWithValue(ex,result);
					throw;
				}
			}
		}
		/// <summary>
		/// On first use this also sets up mainSection, MenuFileDirectory and MenuFile, the same way
		/// LoadCustomization does. It then checks for the partial file at directory + resource
		/// string 5174 + file name, which is the same path LoadCustomization opens.
		/// </summary>
		internal static bool MenuFileExists
		{
			get
			{
				try
				{
					if (mainSection == null)
					{
						mainCuiFile = AcAp.GetSystemVariable(ResourceStrings.GetString(5115))
						.ToString() + ResourceStrings.GetString(5132);
						mainSection = new CustomizationSection(mainCuiFile, false);
						MenuFileDirectory = Path.GetDirectoryName(AcAp.GetSystemVariable(ResourceStrings.GetString(5115))
						.ToString());
						MenuFile = ResourceStrings.GetString(5143);
					}
					return File.Exists(MenuFileDirectory + ResourceStrings.GetString(5174)
					+ MenuFile);
				}
				catch (Exception ex)
				{
					ExceptionLogger.Log(ex);
					throw;
				}
			}
		}
		/// <summary>
		/// Returns null instead of throwing when macroSection or the macro group named by resource
		/// string 5177 cannot be reached. Callers such as FindMacroById must allow for that.
		/// </summary>
		internal static Autodesk.AutoCAD.Customization.MenuMacroCollection ClashMenuMacros
		{
			get
			{
				Autodesk.AutoCAD.Customization.MenuMacroCollection macros = null;
				try
				{
					try
					{
						macros = macroSection.MenuGroup.FindMacroGroup(
						ResourceStrings.GetString(5177)).MenuMacros;
					}
					catch
					{
						macros = null;
					}
					return macros;
				}
				catch(Exception ex)
				{
					ExceptionLogger.LogWithValue(ex,macros);
					throw;
				}
			}
		}
		/// <summary>
		/// Resets the shared state on every call: it always reloads mainSection and sets
		/// clashSection again, even when both are already set. Reading Database makes a missing
		/// active document fail here, before any file is touched.
		/// </summary>
		internal static void LoadCustomization()
		{
			try
			{
				ActiveDocument = AcAp.DocumentManager.MdiActiveDocument;
				_ = ActiveDocument.Database;
				mainCuiFile = AcAp.GetSystemVariable(ResourceStrings.GetString(5115))
					.ToString() + ResourceStrings.GetString(5132);
				mainSection = new CustomizationSection(mainCuiFile, false);
				MenuFileDirectory = Path.GetDirectoryName(AcAp.GetSystemVariable(ResourceStrings.GetString(5115))
					.ToString());
				MenuFile = ResourceStrings.GetString(5143);
				if (File.Exists(MenuFileDirectory + ResourceStrings.GetString(5174) + MenuFile))
				{
					clashSection = new CustomizationSection(MenuFileDirectory + ResourceStrings.GetString(5174)
					+ MenuFile);
				}
				else
				{
					clashSection = new CustomizationSection();
					clashSection.CUIFileName = MenuFileDirectory + ResourceStrings.GetString(5174)
					+ MenuFile;
					clashSection.MenuGroup.Name = ResourceStrings.GetString(5204);
				}
			}
			catch (Exception ex)
			{
				ExceptionLogger.Log(ex);
				throw;
			}
		}
		/// <summary>
		/// Asks the main section to drop the partial file by its path and menu group name. The bool
		/// result is discarded, so a partial file that is not found goes unreported. Needs
		/// mainSection and clashSection to be loaded.
		/// </summary>
		internal static void RemovePartialMenuFile()
		{
			try
			{
				bool removed = mainSection.RemovePartialMenu(
					MenuFileDirectory + ResourceStrings.GetString(5174)
					+ MenuFile,
					clashSection.MenuGroup.Name);
			}
			catch (Exception ex)
			{
				ExceptionLogger.Log(ex);
				throw;
			}
		}
		#endregion Properties:
		#region Methods:
		/// <summary>
		/// Builds or completes the add-in's whole menu setup. The order is: load sections, macros
		/// if missing, pop menu, toolbars, save the partial file, add workspace toolbars, save the
		/// main file, then unload the partial menu. Any failure in the inner block returns false
		/// without being logged; refresh is passed on to the macro and toolbar builders.
		/// </summary>
		internal static bool InstallClashMenu(bool refresh)
		{
			bool result = false;
			try
			{
				try
				{
					LoadCustomization();
					ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(5225)
					+ Environment.NewLine);
					ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(5288) + Environment.NewLine);
					if (!ClashMenuSetup.HasClashMacros(clashSection.MenuGroup))
					{
						ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(5319)
						+ Environment.NewLine);
						ClashMenuSetup.MenuIconFolder = MenuFileDirectory + ResourceStrings.GetString(5402);
						ClashMenuSetup.InstallClashMacros(clashSection.MenuGroup, refresh);
					}
					ClashMenuSetup.ResetState();
					// The handler is attached on every call, so calling InstallClashMenu
					// repeatedly attaches OnStateChanged again each time.
					ClashMenuSetup.StateChanged += new MenuFolderEventHandler(OnStateChanged);
					if (clashSection.MenuGroup.PopMenus.FindPopWithAlias(ResourceStrings.GetString(5415)) == null)
					{
						AddClashPopMenu();
					}
					// A toolbar field is only assigned here when its toolbar is missing. If the
					// toolbar already exists, the field keeps whatever value an earlier call left,
					// possibly null, and that value is what BuildClashEditorToolbars receives.
					if (clashSection.MenuGroup.Toolbars.FindToolbarWithAlias(ResourceStrings.GetString(5004)) == null)
					{
						ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(5448)
						+ Environment.NewLine);
						clashViewToolbar = new Toolbar(ResourceStrings.GetString(5004)
							, clashSection.MenuGroup);
					}
					if (clashSection.MenuGroup.Toolbars.FindToolbarWithAlias(ResourceStrings.GetString(5489)) == null)
					{
						ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(5540) + Environment.NewLine);
						clashConfigToolbar = new Toolbar(ResourceStrings.GetString(5489)
							, clashSection.MenuGroup);
					}
					ClashEditorToolbars.BuildClashEditorToolbars(clashViewToolbar, clashConfigToolbar, refresh);
					bool saved = clashSection.Save();
					CurWorkSpace = mainSection.getWorkspace(AcAp.GetSystemVariable(ResourceStrings.GetString(5593))
					.ToString());
					// The workspace toolbar is found by the ElementID of the toolbar that
					// ClashEditorToolbars built, within the partial file's menu group. It is
					// created and added only when missing, so running again adds no duplicates.
					ClashViewWSToolbar = CurWorkSpace.WorkspaceToolbars.FindWorkspaceToolbar(ClashEditorToolbars.taldarenClashEditorToolbar.ElementID, clashSection.MenuGroup.Name);
					if (ClashViewWSToolbar == null)
					{
						ClashViewWSToolbar = new WorkspaceToolbar(CurWorkSpace, ClashEditorToolbars.taldarenClashEditorToolbar);
						CurWorkSpace.WorkspaceToolbars.Add(ClashViewWSToolbar);
					}
					ClashConfigWSToolbar = CurWorkSpace.WorkspaceToolbars.FindWorkspaceToolbar(ClashEditorToolbars.taldarenClashEditorAddinToolbar.ElementID, clashSection.MenuGroup.Name);
					if (ClashConfigWSToolbar == null)
					{
						ClashConfigWSToolbar = new WorkspaceToolbar(CurWorkSpace, ClashEditorToolbars.taldarenClashEditorAddinToolbar);
						CurWorkSpace.WorkspaceToolbars.Add(ClashConfigWSToolbar);
					}
					// The workspace lives in the main customization file, so it is saved too.
					saved = mainSection.Save();
					bool unloaded = Application.UnloadPartialMenu(clashSection.CUIFileName);
					ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(5612)
					+ Environment.NewLine);
					result = true;
				}
				catch
				{
					result = false;
				}
				return result;
			}
			catch(Exception ex)
			{
				ExceptionLogger.LogWithTwoValues(ex,refresh,result);
				throw;
			}
		}
		/// <summary>
		/// Makes sure the pull-down menu with alias 5053 exists in the partial file's menu group
		/// and holds a submenu reference with ElementID 5082. It creates only what is missing and
		/// returns false, without logging, if anything inside fails.
		/// </summary>
		internal static bool AddClashPopMenu()
		{
			Autodesk.AutoCAD.Customization.PopMenu mainMenu = null;
			System.Collections.Specialized.StringCollection mainAliases = null, subAliases = null;
			Autodesk.AutoCAD.Customization.PopMenu subMenu = null;
			Autodesk.AutoCAD.Customization.PopMenuRef subMenuRef = null;
			bool result = false;
			try
			{
				try
				{
					ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(5629)
					+ Environment.NewLine);
					if(!HasClashPopMenu)
					{
						mainAliases = new StringCollection();
						mainAliases.Add(ResourceStrings.GetString(5053));
						mainMenu = new Autodesk.AutoCAD.Customization.PopMenu(ResourceStrings.GetString(5734)
							, mainAliases
							, ResourceStrings.GetString(5053)
							, clashSection.MenuGroup);
					}
					else
					{
						mainMenu = clashSection.getPopMenu(ResourceStrings.GetString(5053));
					}
					// The menu created above with clashSection.MenuGroup as parent is added to
					// PopMenus only if the alias lookup still cannot find it. This keeps the
					// collection from holding it twice.
					if (clashSection.MenuGroup.PopMenus.FindPopWithAlias(ResourceStrings.GetString(5053)) == null)
					{
						clashSection.MenuGroup.PopMenus.Add(mainMenu);
					}
					if (!HasClashMenuEntry)
					{
						subAliases = new StringCollection();
						subMenu = new Autodesk.AutoCAD.Customization.PopMenu(
							ResourceStrings.GetString(5753)
							,
							subAliases,
							ResourceStrings.GetString(5082)
							,
							clashSection.MenuGroup);
						subMenu.ElementID = ResourceStrings.GetString(5082);
						// The submenu items are created in this order. The constructors that take
						// only a parent create separators, which split the commands into groups;
						// the configuration entry and its separator appear only when
						// ClashAddinConfig is set.
						new PopMenuItem(ClashMenuSetup.ClashEditorShowMacro, ResourceStrings.GetString(5798),
							subMenu, -1);
						new PopMenuItem(ClashMenuSetup.ClashEditorRestoreViewMacro, ResourceStrings.GetString(5835),
							subMenu, -1);
						new PopMenuItem(ClashMenuSetup.ClashEditorPurgeMacro, ResourceStrings.GetString(4881),
							subMenu, -1);
						new PopMenuItem(subMenu);
						new PopMenuItem(ClashMenuSetup.CheckForUpdatesMacro, ResourceStrings.GetString(5860),
							subMenu, -1);
						new PopMenuItem(ClashMenuSetup.RegistrationMacro, ResourceStrings.GetString(4949),
							subMenu, -1);
						new PopMenuItem(subMenu);
						new PopMenuItem(ClashMenuSetup.HelpMacro, ResourceStrings.GetString(3236),
							subMenu, -1);
						new PopMenuItem(ClashMenuSetup.AboutMacro, ResourceStrings.GetString(3428),
							subMenu, -1);
						if (ClashMenuSetup.ClashAddinConfig != null)
						{
							new PopMenuItem(subMenu);
							new PopMenuItem(ClashMenuSetup.ClashAddinConfig, ResourceStrings.GetString(4985)
								,
								subMenu, -1);
						}
						subMenuRef = new PopMenuRef(subMenu, mainMenu, -1);
						subMenuRef.ElementID = ResourceStrings.GetString(5082);
						// Checked a second time after the reference has been built, so the
						// reference is added to mainMenu only if no entry referencing 5082 can be
						// found at that point.
						if (!HasClashMenuEntry)
						{
							mainMenu.PopMenuItems.Add(subMenuRef);
						}
					}
					result = true;
				}
				catch
				{
					result = false;
				}
				return result;
			}
			catch(Exception ex)
			{
				ExceptionLogger.LogWithSixValues(ex,mainMenu,mainAliases,subAliases,subMenu,subMenuRef,result);
				throw;
			}
		}
		/// <summary>
		/// Installs the add-in macros into the partial file's menu group whether or not they
		/// already exist, unlike InstallClashMenu, which installs them only when missing. Nothing
		/// is saved here.
		/// </summary>
		internal static bool ApplyMacroGroup(bool refresh)
		{
			bool result = false;
			try
			{
				try
				{
					ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(5895) + Environment.NewLine);
					ClashMenuSetup.InstallClashMacros(clashSection.MenuGroup, refresh);
					result = true;
				}
				catch
				{
					result = false;
				}
				return result;
			}
			catch(Exception ex)
			{
				ExceptionLogger.LogWithTwoValues(ex,refresh,result);
				throw;
			}
		}
		/// <summary>
		/// Switches which workspace toolbar is shown. Mode 5996 shows only the view toolbar, mode
		/// 6011 shows only the config toolbar, and any other value, null included, hides both. Both
		/// workspace toolbars must already be set by InstallClashMenu, or the null access is logged
		/// and rethrown.
		/// </summary>
		internal static void SetWorkspaceDisplay(string mode)
		{
			try
			{
				if (mode == ResourceStrings.GetString(5996))
				{
					ClashViewWSToolbar.Display = 1;
					ClashConfigWSToolbar.Display = 0;
				}
				else if (mode == ResourceStrings.GetString(6011))
				{
					ClashViewWSToolbar.Display = 0;
					ClashConfigWSToolbar.Display = 1;
				}
				else
				{
					ClashViewWSToolbar.Display = 0;
					ClashConfigWSToolbar.Display = 0;
				}
			}
			catch (Exception ex)
			{
				ExceptionLogger.LogWithValue(ex,mode);
				throw;
			}
		}
		/// <summary>
		/// Ready only when all four checks pass in this order: the partial file exists, its macros
		/// are present, the pop menu holds the submenu entry, and the view toolbar exists. The
		/// first check that fails returns false and the later ones are not evaluated.
		/// </summary>
		internal static bool IsClashMenuReady
		{
			get
			{
				try
				{
					if (MenuFileExists)
					{
						if (IsMenuGroupLoaded)
						{
							if (HasClashMenuEntry)
							{
								return HasClashToolbar;
							}
						}
						return false;
					}
					return false;
				}
				catch (Exception ex)
				{
					ExceptionLogger.Log(ex);
					throw;
				}
			}
		}
		/// <summary>
		/// Loads the customization on demand when clashSection is unset. It then reports whether
		/// the main section lists a partial file under the add-in's menu group name; any failure
		/// counts as not loaded.
		/// </summary>
		internal static bool IsPartialCuiLoaded
		{
			get
			{
				bool result = false;
				try
				{
					try
					{
						if (clashSection == null)
						{
							LoadCustomization();
						}
						result = mainSection.getPartialCUI(clashSection.MenuGroup.Name)
							!= null;
					}
					catch
					{
						result = false;
					}
					return result;
				}
				catch(Exception ex)
				{
					ExceptionLogger.LogWithValue(ex,result);
					throw;
				}
			}
		}
		/// <summary>
		/// Removes the add-in macros from the partial file's menu group through ClashMenuSetup,
		/// without saving; the method returns false if that throws.
		/// </summary>
		internal static bool RemoveMenuMacros()
		{
			bool result = false;
			try
			{
				try
				{
					ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(6038)
					+ Environment.NewLine);
					ClashMenuSetup.RemoveClashMacros(clashSection.MenuGroup);
					result = true;
				}
				catch
				{
					result = false;
				}		
				return result;
			}
			catch(Exception ex)
			{
				ExceptionLogger.LogWithValue(ex,result);
				throw;
			}
		}
		/// <summary>
		/// Finds the toolbar by name (resource string 5753), removes it from every workspace and
		/// then from the menu group. A failed workspace removal is ignored so the group removal
		/// still runs. Returns true only if the group is left with no toolbars, so a remaining
		/// config toolbar gives false.
		/// </summary>
		internal static bool RemoveClashToolbar()
		{
			bool result = false;
			try
			{
				try
				{
					ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(6147)
					+ Environment.NewLine);
					clashViewToolbar = clashSection.MenuGroup.Toolbars.FindToolbarWithName(
						ResourceStrings.GetString(5753));
					try
					{
						WSRibbonRoot newRibbonRoot = new WSRibbonRoot();
						Autodesk.AutoCAD.Customization.WSRibbonRoot workspaceRibbonRoot = workspace?.WorkspaceRibbonRoot;
						clashSection.RemoveWSToolbarFromAllWorkspaces(clashViewToolbar, clashSection);
					}
					catch
					{ }
					if (clashViewToolbar != null)
					{
						clashSection.MenuGroup.Toolbars.Remove(clashViewToolbar);
					}
					result = clashSection.MenuGroup.Toolbars.Count == 0;
				}
				catch
				{
					result = false;
				}		
				return result;
			}
			catch(Exception ex)
			{
				ExceptionLogger.LogWithValue(ex,result);
				throw;
			}
		}
		/// <summary>
		/// Removes the submenu entry (ElementID 6382) from the main pop menu (alias 6373) and
		/// removes the pop menu named 5753. The main menu itself is removed only once it has no
		/// items left. Returns false when the main menu is not found or still has items.
		/// </summary>
		internal static bool RemoveClashPopMenu()
		{
			bool result = false;
			Autodesk.AutoCAD.Customization.PopMenu namedPopMenu = null;
			Autodesk.AutoCAD.Customization.PopMenuItemBase item = null;
			int index = 0;
			bool succeeded = false;
			try
			{
				try
				{
					result = false;
					ActiveDocument.Editor.WriteMessage(ResourceStrings.GetString(6260)
					+ Environment.NewLine);
					mainPopMenu = 
						clashSection.MenuGroup.PopMenus.FindPopWithAlias(ResourceStrings.GetString(6373));
					namedPopMenu = clashSection.MenuGroup.PopMenus.FindPopWithName(ResourceStrings.GetString(5753));
					if (mainPopMenu != null)
					{
						item = null;
						index = 0;
						while (index < mainPopMenu.PopMenuItems.Count)
						{
							item = mainPopMenu.PopMenuItems[index];
							if (item.ElementID == ResourceStrings.GetString(6382))
							{
								break;
							}
							index++;
						}
						// If the scan ran past the end, item still holds the last element checked.
						// With three items and no match, index reaches 3, which is at least Count
						// (3), so item is cleared and nothing is removed by mistake.
						if (index >= mainPopMenu.PopMenuItems.Count)
						{
							item = null;
						}
						if (item != null)
						{
							mainPopMenu.PopMenuItems.Remove(item);
						}
						clashSection.MenuGroup.PopMenus.Remove(namedPopMenu);
						result = mainPopMenu.PopMenuItems.Count == 0;
						if (result)
						{
							clashSection.MenuGroup.PopMenus.Remove(mainPopMenu);
						}
					}
					succeeded = result;
				}
				catch
				{
					succeeded = false;
				}
				return succeeded;
			}
			catch(Exception ex)
			{
				ExceptionLogger.LogWithFiveValues(ex,result,namedPopMenu,item,index,succeeded);
				throw;
			}
		}
		/// <summary>
		/// Attached by InstallClashMenu to ClashMenuSetup.StateChanged. It writes the partial file
		/// to disk each time that state changes.
		/// </summary>
		private static void OnStateChanged(object sender, MenuFolderEventArgs e)
		{
			try
			{
				clashSection.Save();
			}
			catch (Exception ex)
			{
				ExceptionLogger.LogWithTwoValues(ex,sender,e);
				throw;
			}			
		}
		/// <summary>
		/// Looks up the toolbar by name instead of by alias. Unlike the alias checks, it has no
		/// inner catch, so a null clashSection is logged and rethrown instead of returning false.
		/// </summary>
		internal static bool HasClashToolbarByName
		{
			get
			{
				try
				{
					return clashSection.MenuGroup.Toolbars.FindToolbarWithName(
						ResourceStrings.GetString(5753))
						!= null;
				}
				catch (Exception ex)
				{
					ExceptionLogger.Log(ex);
					throw;
				}
			}
		}
		/// <summary>
		/// Looks up the pull-down menu by its name (resource string 5734), the name AddClashPopMenu
		/// gives it. Failures are logged and rethrown, not turned into false.
		/// </summary>
		internal static bool HasClashPopMenuByName
		{
			get
			{
				try
				{
					return clashSection.MenuGroup.PopMenus.FindPopWithName(
						ResourceStrings.GetString(5734))
						!= null;
				}
				catch (Exception ex)
				{
					ExceptionLogger.Log(ex);
					throw;
				}
			}
		}
		internal static void ReservedHook()
		{
		}
		#endregion Methods:
	}
}
