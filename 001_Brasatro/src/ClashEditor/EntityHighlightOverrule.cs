/*
 * Registers itself as an overrule on the Entity class when constructed, and changes an entity's
 * color index while it is highlighted. Highlight saves the current index under the entity's
 * ObjectId, applies OverruleColorIndex and then calls the base implementation. Unhighlight writes
 * the saved index back, removes its entry and then calls the base implementation. Both force
 * highlightAll to true, and both change the entity passed in while holding a lock on the active
 * document.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using Autodesk.AutoCAD.ApplicationServices;


using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows;

using Brasatro.Talsavio.Autocad.R200.Clashmanagement;

namespace ClashEditor
{
    class EntityHighlightOverrule : HighlightOverrule
    {
        /// <summary>
        /// Holds the index saved last by Highlight. Unhighlight falls back to it for an entity
        /// that has no index of its own saved.
        /// </summary>
        private int _savedColor;
        /// <summary>
        /// Has one entry for each entity that has been highlighted but not yet unhighlighted. If
        /// Highlight runs twice before Unhighlight, the second run saves the highlight index
        /// itself: with an original index of 7 and a highlight index of 1, the entry becomes 1, and
        /// Unhighlight then leaves the entity at 1.
        /// </summary>
        private readonly Dictionary<ObjectId, int> _savedColors = new Dictionary<ObjectId, int>();
        /// <summary>
        /// Starts at 1, which is red in the AutoCAD Color Index.
        /// </summary>
        private int _highlightColorIndex = 1;

        public EntityHighlightOverrule()
        {
            // Registering on the Entity runtime class makes the overrule apply to entities of that
            // class and of the classes derived from it.
            Overrule.AddOverrule(RXClass.GetClass(typeof(Entity)), this, true);
        }

        /// <summary>
        /// A new value affects only later Highlight calls. Indices that are already saved do not
        /// change.
        /// </summary>
        public int OverruleColorIndex
        {
            get
            {
                try
                {
                    return _highlightColorIndex;
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log(e, this);
                    throw;
                }
            }

            set
            {
                try
                {
                    _highlightColorIndex = value;
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.Log(e, this, value);
                    throw;
                }
            }
        }

        [HandleProcessCorruptedStateExceptions()]
        public override void Highlight(Entity entity, FullSubentityPath subId, bool highlightAll)
        {
            Entity ent = null;
            Database db = null;
            DocumentLock acLckDoc = null;
            Autodesk.AutoCAD.DatabaseServices.Transaction tr = null;

            try
            {
                try
                {
                    ent = entity;

                    if (!(ent == null))
                    {
                        db = entity.Database;
                        acLckDoc = MyCommands.ActiveDocument.LockDocument();
                        using (DocumentLock _locDoc = acLckDoc)
                        {
                            using (tr = db.TransactionManager.StartTransaction())
                            {
                                // The entity passed in is switched to write mode to change its
                                // index and then back to read mode. The transaction started above
                                // is not used to open it.
                                ent.UpgradeOpen();
                                // For example, an entity at index 7 has 7 saved under its ObjectId
                                // and is set to the highlight index, 1 by default.
                                _savedColor = ent.ColorIndex;
                                _savedColors[ent.ObjectId] = _savedColor;
                                ent.ColorIndex = _highlightColorIndex;
                                ent.DowngradeOpen();
                            }

                        }

                        try
                        {
                            // highlightAll is always passed as true, whatever value the caller
                            // gave.
                            base.Highlight(entity, subId, true);

                        }

                        catch (Autodesk.AutoCAD.Runtime.Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                            throw ex;
                        }

                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                            throw ex;
                        }

                    }

                }

                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    throw ex;
                }
            }
            catch (System.Exception e)
            {
                ExceptionLogger.Log(e, this, entity, subId, highlightAll, ent, db, acLckDoc, tr);
                throw;
            }

        }

        [HandleProcessCorruptedStateExceptions()]
        public override void Unhighlight(Entity entity, FullSubentityPath subId, bool highlightAll)
        {
            Entity ent = null;
            Database db = null;
            DocumentLock acLckDoc = null;
            Autodesk.AutoCAD.DatabaseServices.Transaction tr = null;

            try
            {
                try
                {
                    ent = entity;

                    // A null entity returns before base.Unhighlight is called. Highlight likewise
                    // skips the base call when the entity is null.
                    if (ent == null)
                    {
                    return;

                    }
                    
                    db = entity.Database;
                    acLckDoc = MyCommands.ActiveDocument.LockDocument();
                    using (DocumentLock _locDoc = acLckDoc)
                    {
                        using (tr = db.TransactionManager.StartTransaction())
                        {
                            ent.UpgradeOpen();
                            int saved;
                            // An entity with no entry falls back to the last index saved by any
                            // Highlight call, which may belong to a different entity. If Highlight
                            // has never run, that value is 0, which the AutoCAD Color Index treats
                            // as ByBlock.
                            if (_savedColors.TryGetValue(ent.ObjectId, out saved))
                                _savedColors.Remove(ent.ObjectId);
                            else
                                saved = _savedColor;
                            ent.ColorIndex = saved;
                            ent.DowngradeOpen();
                        }

                    }

                    try
                    {
                        // The base call runs only after the color has been restored and the lock
                        // released, and highlightAll is forced to true here as well.
                        base.Unhighlight(entity, subId, true);
                    }

                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                        throw ex;
                    }

                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                        throw ex;
                    }

                }

                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    throw ex;
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    throw ex;
                }
            }
            catch (System.Exception e)
            {
                ExceptionLogger.Log(e, this, entity, subId, highlightAll, ent, db, acLckDoc, tr);
                throw;
            }

        }

    }
}
