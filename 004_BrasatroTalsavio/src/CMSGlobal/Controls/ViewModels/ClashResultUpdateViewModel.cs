/*
 * Presents one clash result as a tree node whose children are comment nodes, and supplies its
 * name, stored image and new comments for display. The constructor fills the children from the
 * result's new comments, while Refresh and LoadChildren rebuild or extend them from the full
 * comment list. Failures while adding comment nodes are printed to the console or skipped rather
 * than raised, so a node can end up with only some of its comments. Failures elsewhere go to
 * ErrorReporter and are rethrown.
 */
using AppSupport;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.ViewModels;
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

namespace Brasatro.Talsavio.CMSGlobal.Controls.ViewModels
{
    public class ClashResultUpdateViewModel : TreeViewItemViewModel
    {
        #region Variables
        /// <summary>
        /// The clash result this node shows; fixed at construction and read by every property and
        /// method.
        /// </summary>
        private readonly ClashResult _clashResult;

        /// <summary>
        /// Frees a GDI object; used to release the handle that GetHbitmap creates.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);
        #endregion

        #region Constructors
        public ClashResultUpdateViewModel(ClashResult _clashResult, ClashResultsUpdateViewModel _Parent)
            : base(_Parent, false)
        {
            this._clashResult = _clashResult;
            SelectedClashResult = _clashResult;

            // A null comment list leaves the node without children. An exception while copying
            // stops the loop, is printed to the console and is not rethrown.
            if (this._clashResult.Comments != null)
            {
                try
                {
                    // Only the comments that GetNewComments returns become children here, while
                    // Refresh and LoadChildren use the full Comments list.
                    Comments Comments = this._clashResult.Comments.GetNewComments();
                    for (int i = 0; i < Comments.Count; i++)
                    {
                        this.Children.Add(
                            new ClashCommentUpdateViewModel(Comments[i], this)
                        );
                    }

                }
                catch (Exception ex) { Console.WriteLine(ex.Message); }
            }
        }

        #endregion

        #region Public Members
        public string ClashName
        {
            get
            {
                try
                {
                    return _clashResult.Name;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
        }


        public BitmapSource ClashImage
        {
            get
            {
                System.Drawing.Bitmap bitmap = null;
                BitmapSource image = null;
                try
                {
                    try
                    {
                        // The file is read from disk on every get, from a path made of the shared
                        // results folder, a backslash and the result's image name.
                        bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(ClashResultsUpdatedViewModel.ClashResultsFolder + @"\" + this._clashResult.Image);
                        // GetHbitmap allocates a GDI handle that must be freed with DeleteObject,
                        // so the finally below runs even when conversion fails.
                        IntPtr hBitmap = bitmap.GetHbitmap();
                        try
                        {
                            image = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(bitmap.Width, bitmap.Height));
                        }
                        finally
                        {
                            DeleteObject(hBitmap);
                        }
                    }
                    catch
                    {
                        // A missing or unreadable file, or any conversion error, gives a null
                        // image instead of an exception.
                        image = null;
                    }
                    finally
                    {
                        // The managed bitmap is disposed on success and failure alike.
                        if (bitmap != null)
                            bitmap.Dispose();
                    }
                    return image;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportMethodException(ex, this, bitmap, image);
                    throw;
                }
            }
        }

        public Comments Comments
        {
            get
            {
                try
                {
                    return _clashResult.NewComments;
                }
                catch (Exception ex)
                {
                    ErrorReporter.ReportGetterException(ex, this);
                    throw;
                }
            }
        }
        #endregion

        #region Public Methods
        public void Refresh()
        {
            // Declared outside the try so the error report receives the index the loop reached.
            int i = new int();
            try
            {

                // Existing children are dropped first, so each call rebuilds the list instead of
                // appending to it.
                this.Children.Clear();

                if (this._clashResult.Comments != null)
                {
                    try
                    {
                        for (i = 0; i < this._clashResult.Comments.Count; i++)
                        {
                            this.Children.Add(
                                new ClashCommentUpdateViewModel(this._clashResult.Comments[i], this)
                            );
                        }

                    }
                    catch (Exception ex) { Console.WriteLine(ex.Message); }
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.ReportSetterException(ex, this, i);
                throw;
            }
        }
        #endregion

        #region Non-Public Methods
        protected override void LoadChildren()
        {
            int i = new int();
            try
            {
                if (this._clashResult.Comments != null)
                {
                    try
                    {
                        // Unlike Refresh, this does not clear the children first. Each comment is
                        // also tried on its own, so a comment whose node cannot be built is
                        // skipped and the loop moves on.
                        for (i = 0; i < this._clashResult.Comments.Count; i++)
                        {
                            try
                            {
                                this.Children.Add(
                                    new ClashCommentUpdateViewModel(this._clashResult.Comments[i], this)
                                );
                            }
                            catch { }
                        }
                    }
                    catch (Exception ex) { Console.WriteLine(ex.Message); }
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.ReportSetterException(ex, this, i);
                throw;
            }
        }
        #endregion
    }
}
