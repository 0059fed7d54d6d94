/*
 * Keeps two toolbars, a menu group, a set of toolbar buttons and a change flag in static fields
 * that are shared across the add-in. Each one is reached through an internal static property whose
 * getter and setter log any exception with ExceptionLogger and rethrow it.
 * BuildClashEditorToolbars is the routine here that fills them. It first stores the two toolbars
 * passed in, then creates buttons whose two text arguments come from numbered ResourceStrings
 * entries, and finally raises the change flag. The toolbar properties must be assigned before any
 * button is built, because each button constructor reads its owner back through them.
 */
using System;
using Autodesk.AutoCAD.Customization;

namespace ClashEditor
{
    class ClashEditorToolbars
    {
        /// <summary>
        /// The fields are private and are exposed under different names, for example
        /// clashEditorToolbar through taldarenClashEditorToolbar, so code outside this class must
        /// go through the properties.
        /// </summary>
        static Toolbar clashEditorToolbar;
        /// <summary>
        /// Second toolbar; BuildClashEditorToolbars places the update, register, help, about and
        /// optional configure buttons on it, while the palette, reset-views and purge buttons go on
        /// the toolbar held in clashEditorToolbar.
        /// </summary>
        static Toolbar clashEditorAddinToolbar;
        /// <summary>
        /// No method in this class assigns toolsMenuGroup, so it stays null until something sets it
        /// through cmsaToolsMenuGroup.
        /// </summary>
        static MenuGroup toolsMenuGroup;
        static ToolbarButton resetViewsButton;
        static ToolbarButton purgeButton;
        static ToolbarButton showPaletteButton;
        static ToolbarButton helpButton;
        static ToolbarButton aboutButton;
        static ToolbarButton registerButton;
        static ToolbarButton checkForUpdatesButton;
        static ToolbarButton configureAddinButton;
        /// <summary>
        /// This field and the ones after it up to loadConfigButtonView are never created by
        /// BuildClashEditorToolbars, so each stays null unless assigned from outside through its
        /// property.
        /// </summary>
        static ToolbarButton isolateClashButton;
        static ToolbarButton singleViewportButton;
        static ToolbarButton showGlyphsButton;
        static ToolbarButton loadConfigButton;
        static ToolbarButton exportConfigButton;
        static ToolbarButton newConfigButton;
        static ToolbarButton loadConfigButtonView;
        /// <summary>
        /// Set to true at the end of every BuildClashEditorToolbars call that gets past the two
        /// toolbar assignments, even when some buttons failed; nothing in this class sets it back
        /// to false.
        /// </summary>
        static Boolean contentsChanged;

        /// <summary>
        /// Getter and setter only read or write the field. The getter logs through LogException,
        /// while the setter logs through LogExceptionWith1 so that the value being assigned is
        /// recorded. Both rethrow with a bare throw, which keeps the original stack trace. Every
        /// property below follows this same pattern.
        /// </summary>
        static internal Toolbar taldarenClashEditorToolbar
        {
            get
            {
                try
                {
                    return clashEditorToolbar;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    clashEditorToolbar = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// Button constructors for the second group get this property's value as their owner, not
        /// the method parameter, so it has to hold the intended toolbar before those buttons are
        /// built.
        /// </summary>
        static internal Toolbar taldarenClashEditorAddinToolbar
        {
            get
            {
                try
                {
                    return clashEditorAddinToolbar;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    clashEditorAddinToolbar = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// Same log-and-rethrow wrapper as the toolbar properties, around a MenuGroup instead of a
        /// Toolbar; BuildClashEditorToolbars does not touch it.
        /// </summary>
        static internal MenuGroup cmsaToolsMenuGroup
        {
            get
            {
                try
                {
                    return toolsMenuGroup;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    toolsMenuGroup = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// Filled by BuildClashEditorToolbars on the first toolbar. If that constructor throws, the
        /// empty catch keeps the earlier value, which is null on a first build.
        /// </summary>
        static internal ToolbarButton ClashEditorResetViewsButton
        {
            get
            {
                try
                {
                    return resetViewsButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    resetViewsButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// Created third on the first toolbar, after the palette and reset-views buttons. Its
        /// creation does not depend on those two succeeding, because each sits in its own try
        /// block.
        /// </summary>
        static internal ToolbarButton ClashEditorPurgeButton
        {
            get
            {
                try
                {
                    return purgeButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    purgeButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// First button built. Its owner is read through taldarenClashEditorToolbar, which was
        /// assigned just before.
        /// </summary>
        static internal ToolbarButton ClashEditorShowPaletteButton
        {
            get
            {
                try
                {
                    return showPaletteButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    showPaletteButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// Built on the add-in toolbar after RegisterButton; a failure here does not stop
        /// AboutButton from being attempted.
        /// </summary>
        static internal ToolbarButton HelpButton
        {
            get
            {
                try
                {
                    return helpButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    helpButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        static internal ToolbarButton AboutButton
        {
            get
            {
                try
                {
                    return aboutButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    aboutButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// Besides holding the button, this value is read when includeConfigureButton is true, to
        /// set DrawSeparator. If it is still null at that point, the NullReferenceException lands
        /// in the same empty catch as the configure button's creation, so ConfigureAddinButton is
        /// not built either.
        /// </summary>
        static internal ToolbarButton RegisterButton
        {
            get
            {
                try
                {
                    return registerButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    registerButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// First button placed on the add-in toolbar; like the others, a failed creation leaves
        /// this property at its previous value.
        /// </summary>
        static internal ToolbarButton CheckForUpdatesButton
        {
            get
            {
                try
                {
                    return checkForUpdatesButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    checkForUpdatesButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// Only created when BuildClashEditorToolbars is called with includeConfigureButton true;
        /// otherwise it keeps whatever value it had before.
        /// </summary>
        static internal ToolbarButton ConfigureAddinButton
        {
            get
            {
                try
                {
                    return configureAddinButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    configureAddinButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// Not built by BuildClashEditorToolbars; whatever assigns it through this setter is
        /// responsible for creating it.
        /// </summary>
        static internal ToolbarButton IsolateClashButton
        {
            get
            {
                try
                {
                    return isolateClashButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    isolateClashButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        static internal ToolbarButton SingleViewportButton
        {
            get
            {
                try
                {
                    return singleViewportButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    singleViewportButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        static internal ToolbarButton ShowGlyphsButton
        {
            get
            {
                try
                {
                    return showGlyphsButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    showGlyphsButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        static internal ToolbarButton LoadConfigButton
        {
            get
            {
                try
                {
                    return loadConfigButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    loadConfigButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        static internal ToolbarButton ExportConfigButton
        {
            get
            {
                try
                {
                    return exportConfigButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    exportConfigButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        static internal ToolbarButton NewConfigButton
        {
            get
            {
                try
                {
                    return newConfigButton;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    newConfigButton = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        static internal ToolbarButton LoadConfigButtonView
        {
            get
            {
                try
                {
                    return loadConfigButtonView;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    loadConfigButtonView = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// Exposes the flag through the same wrapper, so code outside the class can check whether a
        /// build has run since the flag was last cleared elsewhere.
        /// </summary>
        static internal bool ContentsChanged
        {
            get
            {
                try
                {
                    return contentsChanged;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex);
					throw;
                }
            }
            set
            {
                try
                {
                    contentsChanged = value;
                
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogExceptionWith1(ex, value);
					throw;
                }
            }
        }

        /// <summary>
        /// The editorToolbar argument receives the palette, reset-views and purge buttons. The
        /// addinToolbar argument receives the update, register, help and about buttons, plus the
        /// configure button when includeConfigureButton is true. Calling it again replaces the
        /// stored toolbars and button references with new ones; this method does not remove the
        /// earlier button objects.
        /// </summary>
        static internal void BuildClashEditorToolbars(Toolbar editorToolbar, Toolbar addinToolbar, Boolean includeConfigureButton)
        {
            try
            {
                // These two assignments must come first, because every constructor below reads its
                // owner back through these properties rather than from the parameters.
                taldarenClashEditorToolbar = editorToolbar;
                taldarenClashEditorAddinToolbar = addinToolbar;

                // Each button is built in its own try with an empty catch. A failing constructor
                // or resource lookup leaves that property unchanged, the remaining buttons are
                // still attempted, and the failure is not logged.
                try
                {
                    // The two ResourceStrings.GetString results are the constructor's text
                    // arguments and -1 is its position argument; every button below uses the same
                    // shape.
                    ClashEditorShowPaletteButton = new ToolbarButton(ResourceStrings.GetString(26), ResourceStrings.GetString(4811), taldarenClashEditorToolbar, -1);
                }
                catch
                { }
                try
                {
                    ClashEditorResetViewsButton = new ToolbarButton(ResourceStrings.GetString(81), ResourceStrings.GetString(4858), taldarenClashEditorToolbar, -1);
                }
                catch {}
                try
                {
                    ClashEditorPurgeButton = new ToolbarButton(ResourceStrings.GetString(250), ResourceStrings.GetString(4881), taldarenClashEditorToolbar, -1);
                }
                catch { }

                // From here on the owner switches to the add-in toolbar.
                try
                {
                    CheckForUpdatesButton = new ToolbarButton(ResourceStrings.GetString(591), ResourceStrings.GetString(4914), taldarenClashEditorAddinToolbar, -1);
                }
                catch { }
                try
                {
                    RegisterButton = new ToolbarButton(ResourceStrings.GetString(634), ResourceStrings.GetString(4949), taldarenClashEditorAddinToolbar, -1);
                }
                catch { }
                try
                {
                    HelpButton = new ToolbarButton(ResourceStrings.GetString(507), ResourceStrings.GetString(4966), taldarenClashEditorAddinToolbar, -1);
                }
                catch { }
                try
                {
                    AboutButton = new ToolbarButton(ResourceStrings.GetString(548), ResourceStrings.GetString(3428), taldarenClashEditorAddinToolbar, -1);
                }
                catch { }

                // With includeConfigureButton true, a separator is drawn at RegisterButton and the
                // configure button is then added to the same toolbar.
                if (includeConfigureButton)
                {
                    try
                    {
                        // Both statements share one try. If setting the separator throws, the
                        // configure button is skipped; if the constructor throws, the separator
                        // stays set.
                        RegisterButton.DrawSeparator = true;
                        ConfigureAddinButton = new ToolbarButton(ResourceStrings.GetString(2268), ResourceStrings.GetString(4985), taldarenClashEditorAddinToolbar, -1);
                    }
                    catch { }
                }

                // Set even when some buttons failed, since those failures were swallowed above.
                ContentsChanged = true;
            }
            catch (Exception ex)
            {
                // Reached only by failures outside the per-button try blocks, such as in the
                // toolbar setters or the flag setter. The three arguments are logged and the
                // exception is rethrown.
                ExceptionLogger.LogExceptionWith3(ex, editorToolbar, addinToolbar, includeConfigureButton);
                throw;
            }
        }
    }
}
