/*
 * Shows certificate stores as a lazily loaded tree and reports which store the user picked. The
 * tree starts with root nodes for either two Windows store locations or four special folders. Each
 * unloaded node has one empty-text placeholder child, which FoldersTV_BeforeExpand swaps for
 * Windows stores or subdirectories. Subdirectories that hold a "certs" folder become store objects
 * built with SecurityProvider, so set that property before the tree is expanded. ChangeStorePath
 * also walks the tree to preselect a path; because children load only on expand, the walk parks
 * its position in m_parent, m_elements and m_index, and FoldersTV_AfterExpand resumes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A control that displays a list of certificate stores to select from.
    /// </summary>
    public partial class CertificateStoresCtrl : UserControl
    {
        #region Public Members

        /// <summary>
        /// Creates an instance of the control.
        /// </summary>
        public CertificateStoresCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The <see cref="UaBase.ISecurityProvider"/> used to create the stores.
        /// </summary>
        public UaBase.ISecurityProvider SecurityProvider { get; set; }

        /// <summary>
        /// Occurs when a store is selected in the control.
        /// </summary>
        public event EventHandler AfterSelect
        {
            // Forwards subscriptions to the private m_AfterSelect event, which
            // FoldersTV_AfterSelect raises only when a node holding a store is selected.
            add { m_AfterSelect += value; }
            remove { m_AfterSelect -= value; }
        }

        /// <summary>
        /// Gets the selected store.
        /// </summary>
        /// <value>The selected store.</value>
        public UaBase.ICertificateStore SelectedStore
        { 
            get 
            {
                if (FoldersTV.SelectedNode == null)
                {
                    return null;
                }

                // Nodes for locations, special folders and plain directories carry an enum or a
                // DirectoryInfo in Tag, so the cast yields null for them and only store nodes give
                // a result.
                UaBase.ICertificateStore store = FoldersTV.SelectedNode.Tag as UaBase.ICertificateStore;

                if (store == null)
                {
                    return null;
                }

                return store;
            }
        }

        /// <summary>
        /// Changes the list the stores to display in the control.
        /// </summary>
        public void ChangeStoreType(string storeType)
        {
            // Existing roots are removed first, so repeated calls replace the tree instead of
            // appending to it.
            FoldersTV.Nodes.Clear();
            
            // Only the exact string "Windows" selects the Windows locations; any other value, null
            // included, lists the four special folders.
            if (storeType == "Windows")
            {
                AddStoreType(UaBase.WindowsStoreType.MyComputer);
                AddStoreType(UaBase.WindowsStoreType.CurrentUser);
                return;
            }
            
            AddStoreType(Environment.SpecialFolder.CommonApplicationData);
            AddStoreType(Environment.SpecialFolder.LocalApplicationData);
            AddStoreType(Environment.SpecialFolder.ApplicationData);
            AddStoreType(Environment.SpecialFolder.ProgramFiles);
        }
        
        /// <summary>
        /// Changes the list the stores to display in the control based on a store path.
        /// </summary>
        /// <param name="storePath">The store path.</param>
        public void ChangeStorePath(string storePath)
        {
            FoldersTV.Nodes.Clear();

            // The path alone decides the kind of tree; ChangeStorePath never uses a separate store
            // type argument.
            string storeType = "Directory";

            if (UaBase.SecurityUtils.IsWindowStorePath(storePath))
            {
                storeType = "Windows";
            }

            if (storeType == "Windows")
            {
                AddStoreType(UaBase.WindowsStoreType.MyComputer);
                AddStoreType(UaBase.WindowsStoreType.CurrentUser);
                // The search must run after the roots are added, because it matches path elements
                // against root node texts.
                FindWindowsStore(storePath);
                return;
            }
            
            AddStoreType(Environment.SpecialFolder.CommonApplicationData);
            AddStoreType(Environment.SpecialFolder.LocalApplicationData);
            AddStoreType(Environment.SpecialFolder.ApplicationData);
            AddStoreType(Environment.SpecialFolder.ProgramFiles);
            // Paths outside the four special folders are not found, and then nothing is selected.
            FindDirectoryStore(storePath);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Finds a windows store in the tree.
        /// </summary>
        private void FindWindowsStore(string storePath)
        {
            // Splits on backslashes and drops empty pieces, so "A\\B" becomes ["A","B"]. The first
            // element must equal a root text (a WindowsStoreType name), and the next one a store's
            // symbolic name.
            string[] elements = storePath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

            BeginFindStore(FoldersTV.Nodes, elements, 0);
        }

        /// <summary>
        /// Finds a directory store in the tree.
        /// </summary>
        private void FindDirectoryStore(string storePath)
        {
            // Relative paths are made absolute. A null result ends the search and leaves the tree
            // unselected.
            string absolutePath = UaBase.FilePathUtils.GetAbsoluteDirectoryPath(storePath, new UaBase.FilePathSettings() { ReturnValidButMissing = true, SuppressExceptions = true });

            if (absolutePath == null)
            {
                return;
            }
            
            // Becomes the search key: first the enum name of the matching special folder, which
            // equals the root text set by AddStoreType, then the path segments below that folder.
            List<string> elements = new List<string>();

            string basePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // Folders are tried in this fixed order and the first prefix match wins. For example,
            // if absolutePath is basePath + "\\pki\\own", Substring leaves "\\pki\\own" and
            // elements ends as [CommonApplicationData, pki, own].
            if (absolutePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                elements.Add(Environment.SpecialFolder.CommonApplicationData.ToString());
                absolutePath = absolutePath.Substring(basePath.Length);
            }
            else
            {
                basePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                if (absolutePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    elements.Add(Environment.SpecialFolder.LocalApplicationData.ToString());
                    absolutePath = absolutePath.Substring(basePath.Length);
                }
                else
                {
                    basePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                    if (absolutePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        elements.Add(Environment.SpecialFolder.ApplicationData.ToString());
                        absolutePath = absolutePath.Substring(basePath.Length);
                    }
                    else
                    {
                        basePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

                        if (absolutePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        {
                            elements.Add(Environment.SpecialFolder.ProgramFiles.ToString());
                            absolutePath = absolutePath.Substring(basePath.Length);
                        }
                        else
                        {
                            // store is not stored in a standard location.
                            return;
                        }
                    }
                }
            }

            // Both separators are accepted because the remainder can contain either one.
            string[] elements2 = absolutePath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            elements.AddRange(elements2);

            BeginFindStore(FoldersTV.Nodes, elements.ToArray(), 0);
        }

        /// <summary>
        /// Begins the search for a store by traversing the tree in one level.
        /// </summary>
        private void BeginFindStore(TreeNodeCollection nodes, string[] elements, int index)
        {
            // Ends the walk once every element has been consumed.
            if (elements == null || index >= elements.Length)
            {
                return;
            }

            foreach (TreeNode node in nodes)
            {
                // Compares case-insensitively and follows only the first matching node. If nothing
                // matches, the walk ends silently.
                if (String.Compare(node.Text, elements[index], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The last element reached: select the node and scroll it into view.
                    if (index == elements.Length-1)
                    {
                        FoldersTV.SelectedNode = node;
                        node.EnsureVisible();
                    }

                    // The node's children are not loaded yet. Save the node, the elements and the
                    // next index, then expand. Expand raises BeforeExpand, which loads the
                    // children, and AfterExpand then continues from the saved state. Recursing
                    // here would only see the placeholder.
                    if (node.Nodes.Count == 1 && String.IsNullOrEmpty(node.Nodes[0].Text))
                    {
                        m_parent = node;
                        m_elements = elements;
                        m_index = index + 1;
                        FoldersTV.SelectedNode = node;
                        node.Expand();
                        return;
                    }
                    
                    // Children already exist, so the next level is searched directly.
                    BeginFindStore(node.Nodes, elements, index + 1);
                    return;
                }
            }
        }

        /// <summary>
        ///  Adds a store type to the list.
        /// </summary>
        private void AddStoreType(Environment.SpecialFolder folder)
        {
            // Tag holds the enum so BeforeExpand knows which folder to list. The empty-text child
            // shows an expand arrow and marks the node as unloaded.
            TreeNode node = new TreeNode(folder.ToString());
            node.Tag = folder;
            node.Nodes.Add(new TreeNode());
            FoldersTV.Nodes.Add(node);
        }

        /// <summary>
        /// Adds a windows store type to the list tree.
        /// </summary>
        private void AddStoreType(UaBase.WindowsStoreType storeType)
        {
            // Same pattern as the folder overload. Here the enum in Tag tells BeforeExpand which
            // Windows location to enumerate.
            TreeNode node = new TreeNode(storeType.ToString());
            node.Tag = storeType;
            node.Nodes.Add(new TreeNode());
            FoldersTV.Nodes.Add(node);
        }

        /// <summary>
        /// Adds the folders in the directory to the specified tree node.
        /// </summary>
        private void AddFolders(TreeNode parent, DirectoryInfo directory)
        {
            // add the directories.
            foreach (DirectoryInfo subdirectory in directory.GetDirectories())
            {
                // create a node for the folder.
                TreeNode child = new TreeNode(subdirectory.Name);
                // A DirectoryInfo tag lets BeforeExpand list this folder later. It is replaced by
                // a store object when the folder is a certificate store.
                child.Tag = subdirectory;

                // Store nodes get no placeholder, so they are leaves. Other folders can be
                // expanded further.
                if (!IsCertificateStore(subdirectory))
                {
                    // add a placeholder so the folder can be expanded.
                    child.Nodes.Add(new TreeNode());
                }
                else
                {
                    // The store is created from the folder's full path with the current
                    // SecurityProvider. Its Tag then makes it selectable as a store.
                    child.Tag = UaBase.SecurityUtils.CreateStore(SecurityProvider, subdirectory.FullName, false, false);
                }

                parent.Nodes.Add(child);
            }
        }

        /// <summary>
        /// Determines whether the specified directory is a certificate store.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>
        /// 	<c>true</c> if the specified directory is certificate store; otherwise, <c>false</c>.
        /// </returns>
        private bool IsCertificateStore(DirectoryInfo directory)
        {
            try
            {
                // True when any immediate subdirectory is named exactly "certs", compared
                // case-sensitively. A failure while listing yields false, so the folder is shown
                // as an ordinary expandable folder.
                foreach (DirectoryInfo subdirectory in directory.GetDirectories())
                {
                    if (subdirectory.Name == "certs")
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // ignored
            }

            return false;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Loads children only when the node still has a single empty-text child. After loading,
        /// that check fails, so later expansions keep the existing children. Only one of the three
        /// Tag checks below can match.
        /// </summary>
        private void FoldersTV_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                TreeNode parent = e.Node;

                if (parent.Nodes.Count != 1 || !String.IsNullOrEmpty(parent.Nodes[0].Text))
                {
                    return;
                }

                // remove dummy node
                parent.Nodes.Clear();

                // check for windows certificates.
                UaBase.WindowsStoreType? windowStoreType = parent.Tag as UaBase.WindowsStoreType?;

                if (windowStoreType != null)
                {
                    // Each store of the chosen location becomes a leaf node labelled with its
                    // symbolic name, with the store as Tag.
                    foreach (UaBase.WindowsCertificateStore store in UaBase.WindowsCertificateStore.EnumerateStores(windowStoreType.Value, null, null))
                    {
                        parent.Nodes.Add(new TreeNode(store.SymbolicName) { Tag = store });
                    }
                }

                // check for directory certificates.
                Environment.SpecialFolder? folder = parent.Tag as Environment.SpecialFolder?;

                if (folder != null)
                {
                    // Resolves the special folder to its current path before listing its
                    // subdirectories.
                    AddFolders(parent, new DirectoryInfo(Environment.GetFolderPath(folder.Value)));
                }

                // check for directory certificates.
                DirectoryInfo directory = parent.Tag as DirectoryInfo;

                if (directory != null)
                {
                    AddFolders(parent, directory);
                }
            }
            catch (Exception exception)
            {
                // Errors during loading are reported in a dialog titled with the control's Text
                // and not rethrown.
                UaBase.ExceptionDlg.Show(Text, exception);
            }
        }

        private void FoldersTV_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Selecting locations or plain folders raises nothing. The event is raised with
                // null arguments.
                if (e.Node.Tag is UaBase.ICertificateStore)
                {
                    if (m_AfterSelect != null)
                    {
                        m_AfterSelect(this, null);
                    }
                }
            }
            catch (Exception exception)
            {
                UaBase.ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// State of a pending path search. A non-null m_parent means BeginFindStore is waiting for
        /// that node's expansion to finish.
        /// </summary>
        private TreeNode m_parent;
        private string[] m_elements;
        private int m_index;

        private void FoldersTV_AfterExpand(object sender, TreeViewEventArgs e)
        {
            try
            {
                // The fields are cleared before the walk resumes. BeginFindStore may set them
                // again for a deeper unloaded level, and clearing them afterwards would erase that
                // new state.
                if (m_parent != null)
                {
                    TreeNode parent = m_parent;
                    string[] elements = m_elements;
                    int index = m_index;

                    m_parent = null;
                    m_elements = null;
                    m_index = 0;
                    BeginFindStore(parent.Nodes, elements, index);
                }
            }
            catch (Exception exception)
            {
                UaBase.ExceptionDlg.Show(Text, exception);
            }
        }
        #endregion

        #region Private EventHandlers

        /// <summary>
        /// The event handler that is invoked when a store is selected.
        /// </summary>
        private event EventHandler m_AfterSelect;
        #endregion
    }
}
