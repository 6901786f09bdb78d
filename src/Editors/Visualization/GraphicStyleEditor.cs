/*
 * Implements an editor window for a scene node template: it shows one preview image per state in a
 * PreviewImageControl and lets the user select states, assign image resources by drag and drop,
 * add states from the toolbox and move animation start and end frames. Preview images come from a
 * per-state ImageCacheItem keyed by state ID, which the control reads back through
 * GetStatePreviewByID. A selection in the control goes into the nested DataContextInfo, whose
 * ContextChange event resets the frame trackbar and publishes the selected state as the current
 * object. Outside changes arrive through the context root's state events and the shared
 * DataAccess_ObjectModified state, filtered by a list of related object IDs, and they reset or
 * rebuild cache entries and name lists. Frame edits are batched by a one-shot 200 ms timer, and an
 * ActionHistory compared against the index saved at apply time drives the Dirty flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using ComCtrlsNet;

using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI.Editors;
using ELDENIA.ADK.UI.Layouts;
using ELDENIA.ADK.UI.Navigation;
using ELDENIA.ADK.UI.Registration;
using ELDENIA.ADK.UI.Services;
using ELDENIA.ADK.UI.States;
using ELDENIA.Arena3D.Design;
using ELDENIA.DataStore.Engine;
using ELDENIA.Arena.UI.Services.Visualization;
using ELDENIA.Arena.UI.Controls;

using ELDENIA.Arena.Logic;
using ELDENIA.Arena.UI.States.Visualization;
using ELDENIA.Arena.UI.ToolWindows.Visualization;
using ELDENIA.Arena.UI.Visualization;

namespace ELDENIA.Arena.UI.Editors.Visualization
{
    [EditorWndAttribute(EditorWindowID, "ELDENIA.Arena3D.Design.SceneNodeTemplate", "service.ArenaServiceProvider.IsSimulationStopped", false, "Edit")]
    public class GraphicStyleEditor : EditorWindow, INavigationService, IActionHistoryContext
    {
        #region Public Members

        /// <summary>
        /// The same string also serves as this window's navigation service ID, and NavigateObject
        /// compares incoming service IDs against it case-sensitively.
        /// </summary>
        public const string EditorWindowID = "GraphicStyleEditor";

        #endregion


        #region Private Members

        #region ::Constants::

        private const string ERROR_MESSAGE_NULL_MESH_REFERENCE = "Mesh reference cannot be null";

        private const string GRAPHIC_RESOURCE_UNDEFINED = "(none)";
        /// <summary>
        /// Shown as the level-2 name when a state has no level-2 part, and mapped back to a null
        /// level-2 part when the user picks it in the name selector.
        /// </summary>
        private const string VALUE_ALL = "(all states)";
        private const string GRAPHIC_RESOURCE_STATE = "State";
        private const string PREVIEWING_SUFFIX = " (in preview)";

        private const int MINIMUM_THUMB_HEIGHT = 150;
        private const int MINIMUM_THUMB_WIDTH = 120;

        #endregion


        #region ::Fields::

        /// <summary>
        /// Copied from the template in Initialize; it picks the default preview images, the graphic
        /// resource type and whether names are split into two levels.
        /// </summary>
        private ELDENIA.Arena3D.Design.SceneNodeType m_SnType;

        /// <summary>
        /// Tracks the state selected in the preview control together with its mesh and animation,
        /// and raises ContextChange when the selection changes.
        /// </summary>
        private DataContextInfo m_CurrentContext;

        /// <summary>
        /// One entry per state ID, created in Initialize, UpdateStatesSet and
        /// m_ContextRoot_StateAdded. GetStatePreviewByID and the frame handlers index it directly,
        /// so any state the control shows must have an entry here.
        /// </summary>
        private Dictionary<string, ImageCacheItem> m_ImageCache;

        private CStateServiceProvider ssp;
        private CDataAccessServiceProvider dasp;
        private GraphicResourceProvider grp;
        private ArenaServiceProvider asp;

        /// <summary>
        /// Holds the template ID, the context root ID and every state ID. ObjectModifiedHandler
        /// ignores notifications for IDs outside this list, and SelectStateByID refuses them.
        /// </summary>
        private List<string> m_RelatedDataObjectIDList;
        /// <summary>
        /// Level-1 names handed to the control as the choices for the first name selector; with
        /// segmented names each level-1 part appears once, otherwise each state name is added,
        /// duplicates included.
        /// </summary>
        private List<string> m_NamesList1;
        /// <summary>
        /// True only for Entity templates, where each state name carries a level-1 and a level-2
        /// part.
        /// </summary>
        private bool m_UseSegmentedNames;

        /// <summary>
        /// One-shot timer that writes the trackbar's start or end frame into the selected state
        /// about 200 ms after the first frame change.
        /// </summary>
        private System.Timers.Timer m_AnimScrollTimer;
        /// <summary>
        /// Set when the timer is armed so later frame changes do not re-enable it; the Elapsed
        /// handler then applies whatever frame the trackbar shows at that moment.
        /// </summary>
        private bool m_IsAnimScrollTimerSet;

        /// <summary>
        /// Shared default preview images indexed as [scene node type, size], with column 0 small
        /// and column 1 large.
        /// </summary>
        private static Image[,] m_DefaultImages;

        /// <summary>
        /// Undo history for this editor; its Updated event drives the Dirty flag.
        /// </summary>
        private ActionHistory m_history;


        /// <summary>
        /// True until the first Activated event, so the first activation does not push the
        /// selection to the Properties Window.
        /// </summary>
        private bool m_InitFlag = true;

        /// <summary>
        /// History LastDoneIndex recorded at the last applied change; -1 means nothing has been
        /// applied since the history started or was reset.
        /// </summary>
        private int m_historyApplyChangesIndex = -1;


        /// <summary>
        /// Root business object that owns all states of the template; its events keep the cache,
        /// the name list and the control in step.
        /// </summary>
        private BCSceneNodeTemplateRoot m_ContextRoot;

        private System.ComponentModel.IContainer components;
        private PreviewImageControl previewImageCtrl;

        #endregion

        #endregion


        #region Construction

        /// <summary>
        /// The constructor only wires events; the cache, names, timer and control contents are
        /// created later in Initialize, so the root's state events cannot be handled correctly
        /// before that call.
        /// </summary>
        public GraphicStyleEditor(EditorWindowsServiceProvider ewsp, ELDENIA.Arena.Logic.BCSceneNodeTemplate obj)
            : base(ewsp, obj)
        {
            // Must run first because it creates previewImageCtrl, which SetStateLabelsByType
            // writes to.
            InitializeComponent();
            SetStateLabelsByType(obj.Data.Type);

            ssp = CStateServiceProvider.Instance;
            dasp = CDataAccessServiceProvider.Instance;
            grp = GraphicResourceProvider.Instance;

            asp = ArenaServiceProvider.Instance;

            // Created before obj.SetEditorContext(this), since the template may read History
            // through this editor's IActionHistoryContext.
            m_history = new ActionHistory();
            m_history.Updated += new Action<ActionHistory, ActionHistoryUpdateType>(m_history_Updated);

            obj.SetEditorContext(this);

            // Configure context
            m_ContextRoot = (BCSceneNodeTemplateRoot)obj.GetContextRoot();
            // These handlers are removed again in EditorDispose with equal delegates; delegate
            // equality on the same target and method makes that removal match.
            m_ContextRoot.ChildrenRefreshed += new Action<BCSceneNodeTemplateRoot>(m_ContextRoot_ChildrenRefreshed);
            m_ContextRoot.StateAdded += new Action<BCSceneNodeState>(m_ContextRoot_StateAdded);
            m_ContextRoot.StateRemoved += new Action<BCSceneNodeState>(m_ContextRoot_StateRemoved);

            // Subscribe to whole children notifications
            SubscribeAllStates();
        }

        /// <summary>
        /// Fills the default image table once for the four scene node types; each type's integer
        /// value must fall in 0..3, or indexing this 4 by 2 array in Initialize throws
        /// IndexOutOfRangeException.
        /// </summary>
        static GraphicStyleEditor()
        {
            m_DefaultImages = new Image[4, 2];
            m_DefaultImages[(int)ELDENIA.Arena3D.Design.SceneNodeType.Entity,       0] = ELDENIA.Arena.UI.Visualization.Properties.Resources.entity_text_small;
            m_DefaultImages[(int)ELDENIA.Arena3D.Design.SceneNodeType.Entity,       1] = ELDENIA.Arena.UI.Visualization.Properties.Resources.entity_text_large;
            m_DefaultImages[(int)ELDENIA.Arena3D.Design.SceneNodeType.Global,       0] = ELDENIA.Arena.UI.Visualization.Properties.Resources.global_text_small;
            m_DefaultImages[(int)ELDENIA.Arena3D.Design.SceneNodeType.Global,       1] = ELDENIA.Arena.UI.Visualization.Properties.Resources.global_text_large;
            m_DefaultImages[(int)ELDENIA.Arena3D.Design.SceneNodeType.Resource,     0] = ELDENIA.Arena.UI.Visualization.Properties.Resources.resource_text_small;
            m_DefaultImages[(int)ELDENIA.Arena3D.Design.SceneNodeType.Resource,     1] = ELDENIA.Arena.UI.Visualization.Properties.Resources.resource_text_large;
            m_DefaultImages[(int)ELDENIA.Arena3D.Design.SceneNodeType.Transporter,  0] = ELDENIA.Arena.UI.Visualization.Properties.Resources.transporter_text_small;
            m_DefaultImages[(int)ELDENIA.Arena3D.Design.SceneNodeType.Transporter,  1] = ELDENIA.Arena.UI.Visualization.Properties.Resources.transporter_text_large;
        }
        #endregion


        #region Virtual Member Function Overrides

        protected override bool BeforeInitialize()
        {
            return Edgtr.Inst.Nied || Edgtr.Inst.Sedu;
        }

        /// <summary>
        /// Builds the editor's runtime state in order: image cache, selection context, frame timer,
        /// related ID list, preview control contents and finally the state subscriptions. Any
        /// exception is reported rather than rethrown, and the wait cursor is restored in finally.
        /// </summary>
        protected override void Initialize()
        {
            try
            {
                CServiceManager.Instance.Parent.Cursor = Cursors.WaitCursor;
                base.Initialize();

                m_ImageCache = new Dictionary<string, ImageCacheItem>();

                // Get SceneNodeTemplate
                m_SnType = this.DataObject.Data.Type;
                // Only Entity templates use two-level state names; every other type shows plain
                // names.
                m_UseSegmentedNames = (m_SnType == ELDENIA.Arena3D.Design.SceneNodeType.Entity);

                // Converts by enum member name, so it requires ApplicationGraphicResourceType to
                // contain a member named like the scene node type.
                ApplicationGraphicResourceType t = ConvertSnt2AgrtEnum(m_SnType);

                m_CurrentContext = new DataContextInfo(t);
                m_CurrentContext.ContextChange += new DataContextInfo.ContextChangeHandler(m_CurrentContext_ContextChange);

                // AutoReset false makes each arming produce one tick only, which
                // UpdateAnimationScrollTimer relies on.
                m_AnimScrollTimer = new System.Timers.Timer(200);
                m_AnimScrollTimer.AutoReset = false;
                // With the parent form as SynchronizingObject, Elapsed is marshalled onto the UI
                // thread, where its handler touches the preview control.
                m_AnimScrollTimer.SynchronizingObject = CServiceManager.Instance.Parent;
                m_AnimScrollTimer.Elapsed += new System.Timers.ElapsedEventHandler(m_AnimScrollTimer_Elapsed);

                // Initialize related objects
                m_RelatedDataObjectIDList = new List<string>();
                // The template and root IDs come first so that modifications of either are not
                // filtered out by ObjectModifiedHandler.
                m_RelatedDataObjectIDList.Add(this.DataObject.ID);
                m_RelatedDataObjectIDList.Add(m_ContextRoot.ID);
                m_NamesList1 = new List<string>();

                // Configure preview control
                previewImageCtrl.DefaultPreviewImageSmall = m_DefaultImages[(int)this.DataObject.Data.Type, 0];
                // The small and large defaults are taken from row (int)Type of the table filled in
                // the static constructor.
                previewImageCtrl.DefaultPreviewImageLarge = m_DefaultImages[(int)this.DataObject.Data.Type, 1];
                // Starts from the shared camera view state; CameraViewChanged keeps it in sync
                // afterwards.
                previewImageCtrl.Orientation = ((StyleClassEditor_View)ssp.GetState(typeof(StyleClassEditor_View))).Value;
                previewImageCtrl.ReadOnly = this.IsReadOnly;

                // Initialize states data
                int size = this.DataObject.Data.States.Count;
                // Image IDs follow the order of Data.States, so control row i matches States[i];
                // SelectStateByID and the name handlers rely on that index match.
                if (size > 0)
                {
                    string[] imageIDs = new string[size];
                    int index = 0;
                    foreach (SceneNodeState sns in this.DataObject.Data.States)
                    {
                        imageIDs[index++] = sns.ID;
                        // Each entry gets the state's mesh and GetMeshSnapshot as its
                        // CreatePreviewImageCommand.
                        m_ImageCache[sns.ID] = new ImageCacheItem(sns.Mesh, new CreatePreviewImageCommand(grp.SnapshotMaker.GetMeshSnapshot));
                        if (m_UseSegmentedNames)
                        { 
                            string name1, name2;
                            BCSceneNodeState.SegmentedNameFromFullName(sns.Name, out name1, out name2);
                            // Several states can share a level-1 part, so only the first
                            // occurrence is kept.
                            if (!m_NamesList1.Contains(name1))
                            { 
                                m_NamesList1.Add(name1); 
                            }
                        }
                        else
                        { 
                            m_NamesList1.Add(sns.Name);
                        }
                    }
                    // The control calls back into GetStatePreviewByID for each image ID it needs
                    // to show.
                    previewImageCtrl.Init(new GetImagePreviewByID(GetStatePreviewByID), m_UseSegmentedNames, imageIDs);
                    m_RelatedDataObjectIDList.AddRange(imageIDs);
                }
                else
                {
                    // With no states the control is initialized with an empty ID set and
                    // segmentation turned off.
                    previewImageCtrl.Init(new GetImagePreviewByID(GetStatePreviewByID), false, new string[] { });
                }

                // subscribing to changes
                ssp.SubscribeState(new StateChangeHandler(ObjectModifiedHandler), typeof(DataAccess_ObjectModified));
                // These three subscriptions and the menu handler are removed with matching
                // delegates in EditorDispose.
                ssp.SubscribeState(new StateChangeHandler(CameraViewChanged), typeof(StyleClassEditor_View));
                ssp.SubscribeState(new StateChangeHandler(ToolboxSelectedItemChanged), "Toolbox_SelectedToggleItem");
                MenuServiceProvider.Instance.MenuItemClicked += new Action<IMenuItem>(OnMenuItemClick);
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so a failed step leaves the editor partly
                // initialized.
                CReports.ReportError(ex);
            }
            finally
            {
                // Runs whether or not initialization succeeded, so the wait cursor set above never
                // stays on.
                CServiceManager.Instance.Parent.Cursor = Cursors.Default;
            }
        }

        // Subscribe to whole children notifications
        private void SubscribeAllStates()
        {
            // Each state's SelectedChanged is routed to SelectedObjectChangedHandler, so selecting
            // a state elsewhere selects its row here.
            BCStyleClassObjectBase[] bcStates = m_ContextRoot.AllStates;
            if (bcStates != null)
            {
                foreach (BCStyleClassObjectBase bcsco in bcStates)
                {
                    bcsco.SelectedChanged += new Action<BCStyleClassObjectBase>(SelectedObjectChangedHandler);
                }
            }
        }

        // UnSubscribe from whole children notifications
        private void UnSubscribeAllStates()
        {
            // Guarded because disposal can run when the constructor failed before m_ContextRoot
            // was set.
            if (m_ContextRoot != null)
            {
                BCStyleClassObjectBase[] bcStates = m_ContextRoot.AllStates;
                if (bcStates != null)
                {
                    foreach (BCStyleClassObjectBase bcsco in bcStates)
                    {
                        // Removal must mirror SubscribeAllStates; calling Subscribe twice without
                        // this would make each selection fire the handler twice.
                        bcsco.SelectedChanged -= new Action<BCStyleClassObjectBase>(SelectedObjectChangedHandler);
                    }
                }
            }
        }

        /// <summary>
        /// dispose, for internal use only
        /// </summary>
        /// <param name="disposing"></param>
        protected void EditorDispose(bool disposing)
        {
            // Managed cleanup only; with disposing false nothing is released here.
            if (disposing)
            {
                if (m_ContextRoot != null)
                {
                    // Detaches from the root first so no state event reaches handlers that touch
                    // the cache being released below.
                    m_ContextRoot.ChildrenRefreshed -= new Action<BCSceneNodeTemplateRoot>(m_ContextRoot_ChildrenRefreshed);
                    m_ContextRoot.StateAdded -= new Action<BCSceneNodeState>(m_ContextRoot_StateAdded);
                    m_ContextRoot.StateRemoved -= new Action<BCSceneNodeState>(m_ContextRoot_StateRemoved);
                }
                // Works on whatever states the root holds now; a state removed earlier was already
                // unsubscribed in m_ContextRoot_StateRemoved.
                UnSubscribeAllStates(); // remove all state notifications

                // unsubscribing for operation history
                if (m_history != null)
                {
                    m_history.Updated -= new Action<ActionHistory, ActionHistoryUpdateType>(m_history_Updated);
                    m_history = null;
                }

                // Unsubscribes with new delegates of the same target and method, which delegate
                // equality treats as the ones added in Initialize.
                ssp.UnsubscribeState(new StateChangeHandler(ObjectModifiedHandler), typeof(DataAccess_ObjectModified));
                ssp.UnsubscribeState(new StateChangeHandler(CameraViewChanged), typeof(StyleClassEditor_View));
                ssp.UnsubscribeState(new StateChangeHandler(ToolboxSelectedItemChanged), "Toolbox_SelectedToggleItem");
                MenuServiceProvider.Instance.MenuItemClicked -= new Action<IMenuItem>(OnMenuItemClick);

                // A tick still pending after the editor closes would read the released cache.
                if (m_AnimScrollTimer != null)
                {
                    m_AnimScrollTimer.Dispose();
                }

                // Each cache item has its images reset before the dictionary is dropped.
                if (m_ImageCache != null)
                {
                    foreach (string id in m_ImageCache.Keys)
                    {
                        m_ImageCache[id].ResetImages();
                    }
                    m_ImageCache = null;
                }
            }
        }

        // implementing ESC key functionality
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Modifiers are masked off, so Escape combined with Shift or Ctrl also clears the
            // toolbox selection.
            Keys keyCode = (keyData & Keys.KeyCode);
            switch (keyCode)
            {
                // Escape is consumed here and never reaches the base dialog handling.
                case Keys.Escape:
                    ClearToolboxSelection();
                    return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Any menu click ends the current toolbox insert operation.
        /// </summary>
        private void OnMenuItemClick(IMenuItem mnuItem)
        {
            ClearToolboxSelection();
        }

        /// <summary>
        /// Publishes an empty toolbox selection so other listeners drop the selected item, and
        /// clears this control's insert mode directly.
        /// </summary>
        private void ClearToolboxSelection()
        {
            Toolbox_SelectedToggleItem objState = new Toolbox_SelectedToggleItem();
            objState.IgnoreSender(this);
            // The new state has no value, which ToolboxSelectedItemChanged treats as clearing
            // insert mode.
            ssp.SetState(objState);

            // clear internal control requests
            previewImageCtrl.SetInsertMode(null, false);
        }

        #endregion


        #region Properties

        /// <summary>
        /// Narrows the base DataObject to the template type; the cast throws if the base holds
        /// another type.
        /// </summary>
        public ELDENIA.Arena.Logic.BCSceneNodeTemplate DataObject
        {
            get { return (BCSceneNodeTemplate)base.DataObject; }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Returns the preview for one state: its image for the given orientation, size and back
        /// color, its level-1 and level-2 names, the resource file name and the lists the name
        /// selectors offer. The state must exist in the template and in m_ImageCache, or this
        /// throws.
        /// </summary>
        public ImagePreviewInfo GetStatePreviewByID(string stateID,
                    PreviewImageSizeType imageSize, CameraViewType orientation, Color backColor, bool resetToStartFrame)
        {
            // The States indexer is keyed by state ID here; a missing state yields null, turned
            // into an exception on the next line.
            SceneNodeState state = DataObject.Data.States[stateID];
            if (state == null) { throw new NullReferenceException(); }
            // The Dictionary indexer throws KeyNotFoundException when no cache entry exists for
            // this ID.
            ImageCacheItem ici = m_ImageCache[stateID];
            // Resets only when moving from the end frame back to the start frame; if
            // FrameBeginSelected is already true the cached images are kept, so repeated calls do
            // not redraw.
            if (resetToStartFrame && (!ici.FrameBeginSelected))
            {
                ici.ResetImages();
                ici.FrameBeginSelected = true;
            }
            // The indexer is keyed by orientation, size and back color together.
            Image image = ici[orientation, imageSize, backColor];


            string name1, name2;

            // Extract names
            if (m_UseSegmentedNames)
            {
                // For a name whose level-2 part is empty, the preview shows VALUE_ALL in the
                // second selector.
                BCSceneNodeState.SegmentedNameFromFullName(state.Name, out name1, out name2);
                // The raw level-2 part is replaced by its localized text before display;
                // previewImageCtrl_SelectedNameChanged maps it back with
                // GetL2NameFromLocalizedName.
                name2 = BCSceneNodeState.GetLocalizedL2Name(name2);
                if (string.IsNullOrEmpty(name2)) { name2 = VALUE_ALL; }
            }
            else
            {
                // Plain names leave level 2 null, matching the null list that
                // GetContextNamesL2List returns in this mode.
                name1 = state.Name;
                name2 = null;
            }
            // Create context info
            return new ImagePreviewInfo(stateID, name1, name2,
                state.Mesh.ResourceFile.Name, image, m_NamesList1.ToArray(), GetContextNamesL2List(state));
        }
        #endregion


        #region Protected Methods

        /// <summary>
        /// Rebuilds m_NamesList1 from scratch in States order, applying the same dedupe rule as
        /// Initialize; called after renames, additions, removals and full refreshes.
        /// </summary>
        private void ResetNameL1List()
        {
            string name1, name2;
            // Cleared first, so names of states that were renamed or removed disappear from the
            // list.
            m_NamesList1.Clear();
            foreach (SceneNodeState sns in this.DataObject.Data.States)
            {
                // Extract names
                if (m_UseSegmentedNames)
                {
                    // name2 is discarded; only the level-1 part feeds this list.
                    BCSceneNodeState.SegmentedNameFromFullName(sns.Name, out name1, out name2);
                    if (!m_NamesList1.Contains(name1))
                    {
                        m_NamesList1.Add(name1);
                    }
                }
                else
                {
                    // Without segmentation two states with the same name produce two entries.
                    m_NamesList1.Add(sns.Name);
                }
            }
        }

        /// <summary>
        /// Chooses what the level-2 selector offers for a state: null for plain names, only
        /// VALUE_ALL when the state has no level-2 part, otherwise the full Entity state set.
        /// </summary>
        private string[] GetContextNamesL2List(SceneNodeState state)
        {
            // m_UseSegmentedNames and m_SnType are set together in Initialize, and segmentation is
            // on only for Entity, so the Entity branch below is the one taken here.
            if (m_UseSegmentedNames)
            {
                string name1;
                string name2;

                // Extract names
                BCSceneNodeState.SegmentedNameFromFullName(state.Name, out name1, out name2);
                // A state named only by its level-1 part can offer nothing but the catch-all
                // entry.
                if (string.IsNullOrEmpty(name2))
                {
                    return new string[] { VALUE_ALL };
                }
                else
                {
                    if (m_SnType == ELDENIA.Arena3D.Design.SceneNodeType.Entity)
                    {
                        return BCSceneNodeState.GetStatesSet(ELDENIA.Arena3D.Design.SceneNodeType.Entity, true);
                    }
                    else
                    { 
                        throw new NotImplementedException(m_SnType.ToString()); 
                    }
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The label text comes from the scene node type followed by a colon.
        /// </summary>
        private void SetStateLabelsByType(SceneNodeType type)
        {
            previewImageCtrl.StateLabel = BCSceneNodeState.GetStateLabelByType(type) + ":";
        }

        /// <summary>
        /// Converts by name through Enum.Parse, which throws ArgumentException when the target enum
        /// has no member with the same name.
        /// </summary>
        private ApplicationGraphicResourceType ConvertSnt2AgrtEnum(SceneNodeType snType)
        {
            return (ApplicationGraphicResourceType)Enum.Parse(typeof(ApplicationGraphicResourceType), snType.ToString());
        }

        private void ActivateThumbnails()
        {
            // The tool window is looked up by type, and nothing happens if it is not registered.
            ThumbnailsTW thumbnails = (ThumbnailsTW)ToolWindowsServiceProvider.Instance.ToolWindows[typeof(ThumbnailsTW)];
            if (thumbnails != null)
            {
                thumbnails.ActivateTool(false);
            }
        }
        #endregion


        #region Overrides

        /// <summary>
        /// Each activation of this editor also activates the thumbnails tool window, the usual
        /// source for drag and drop images.
        /// </summary>
        protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated(e);
            ActivateThumbnails();
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            hevent.Handled = CHelpServiceProvider.Instance.OpenContextHelp("Style_Class_Window_Overview.htm");
        }

        /// <summary>
        /// Yields the base layouts first and then two layouts for the preview control, so its
        /// layout settings are saved with the window.
        /// </summary>
        protected override IEnumerable<ControlLayout> ProvidePersistentLayout()
        {
            // Get default layout
            foreach (ControlLayout cl in base.ProvidePersistentLayout())
            {
                yield return cl;
            }
            yield return new ControlLayout(this.previewImageCtrl);
            yield return new PreviewControlLayout(this.previewImageCtrl);
        }

        /// <summary>
        /// Auto resizing of the navigation panel is enabled only once the editor is shown and is
        /// switched off again in OnClosing.
        /// </summary>
        protected override void AfterShowEditor()
        {
            this.previewImageCtrl.NavigationPanelAutoResize = true;
        }

        /// <summary>
        /// Auto resize is turned off before base.OnClosing, and the template's link to this editor
        /// is removed only if closing was not cancelled.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            previewImageCtrl.NavigationPanelAutoResize = false;
            base.OnClosing(e);
            if (!e.Cancel)
            {
                ((BCSceneNodeTemplate)this.m_instance).SetEditorContext(null);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Changes are always applied without asking, which together with AutoApply means
        /// OnApplyChanges always receives Yes.
        /// </summary>
        protected override PromptResult ApplyChangesPrompt()
        {
            return PromptResult.Yes;
        }

        /// <summary>
        /// On Yes it broadcasts a Changed modification for the template and records the history
        /// index that counts as clean from now on.
        /// </summary>
        protected override void OnApplyChanges(ref PromptResult result)
        {
            if (result == PromptResult.Yes)
            {
                DataAccess_ObjectModified objState = new DataAccess_ObjectModified(this.DataObject, ModificationType.Changed);
                objState.IgnoreSender(this);
                CStateServiceProvider.Instance.SetState(objState);
                // m_history_Updated compares later LastDoneIndex values with this one; for example
                // applying at index 3, doing one action (4) makes the editor dirty, and undoing
                // back to 3 makes it clean again.
                m_historyApplyChangesIndex = this.History.LastDoneIndex;
            }
            base.OnApplyChanges(ref result);
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Keeps the preview orientation in step with the shared camera view state; other state
        /// types are ignored.
        /// </summary>
        private void CameraViewChanged(StateBase stateValue)
        {
            StyleClassEditor_View state = stateValue as StyleClassEditor_View;
            if (state != null)
            {
                previewImageCtrl.Orientation = state.Value; // switch view
            }
        }

        /// <summary>
        /// Only state objects move the selection; other style class objects raising SelectedChanged
        /// are ignored.
        /// </summary>
        private void SelectedObjectChangedHandler(BCStyleClassObjectBase bcObj)
        {
            if (bcObj is BCSceneNodeState)
            {
                SelectStateByID(bcObj.ID);
            }
        }

        /// <summary>
        /// Passed to the preview control in Initialize so it can block edits in read-only mode.
        /// </summary>
        private bool IsReadOnly
        {
            get { return (this.EditorMode == EditMode.ReadOnly); }
        }

        /// <summary>
        /// Rebuilds the related ID list and the control's image set from the current States order;
        /// existing cache entries are kept and only new IDs get a fresh entry.
        /// </summary>
        private void UpdateStatesSet()
        {
            // update states images

            // Initialize states
            m_RelatedDataObjectIDList.Clear();
            // The template and root IDs are re-added first because the list was just cleared.
            m_RelatedDataObjectIDList.Add(this.DataObject.ID);
            m_RelatedDataObjectIDList.Add(m_ContextRoot.ID);
            int size = this.DataObject.Data.States.Count;
            if (size > 0)
            {
                string[] imageIDs = new string[size];
                int index = 0;

                foreach (SceneNodeState sns in this.DataObject.Data.States)
                {
                    imageIDs[index++] = sns.ID;
                    // Keeping existing entries preserves their frame selection; UpdateChildren
                    // resets their images before calling this.
                    if (!m_ImageCache.ContainsKey(sns.ID))
                    {
                        m_ImageCache[sns.ID] = new ImageCacheItem(sns.Mesh, new CreatePreviewImageCommand(grp.SnapshotMaker.GetMeshSnapshot));
                    }
                }
                // Hands the control the new ID order; with no states an empty set is passed
                // instead.
                previewImageCtrl.UpdateImageSet(imageIDs);
                m_RelatedDataObjectIDList.AddRange(imageIDs);
            }
            else
            {
                previewImageCtrl.UpdateImageSet(new string[] { });
            }
        }

        /// <summary>
        /// Mirrors the shared toolbox selection into the control's insert mode, but only while this
        /// editor is the active editor window.
        /// </summary>
        private void ToolboxSelectedItemChanged(StateBase stateValue)
        {
            // exit if other editors are active
            if (this.m_serviceprovider.ActiveEditorWindow != this) { return; }

            // A selection with a value turns insert mode on with its item type and pinned flag; a
            // null or empty selection turns it off.
            Toolbox_SelectedToggleItem state = stateValue as Toolbox_SelectedToggleItem;
            if ((state != null) && (state.Value != null))
            {
                previewImageCtrl.SetInsertMode(state.ItemType, state.Pinned);
            }
            else
            {
                previewImageCtrl.SetInsertMode(null, false);
            }
        }

        /// <summary>
        /// Responds to global modification notices for objects in m_RelatedDataObjectIDList. A
        /// change to one state updates only that state's cache entry and the context, while a
        /// change to the template or root rebuilds every state.
        /// </summary>
        private void ObjectModifiedHandler(StateBase stateValue)
        {
            DataAccess_ObjectModified state = stateValue as DataAccess_ObjectModified;
            // The ID filter keeps changes to unrelated objects in the document from resetting this
            // editor.
            if ((state != null) && (state.Value != null) && (m_RelatedDataObjectIDList.Contains(state.Value.ID)))
            {
                // SceneNodeState changes are handled per state; anything else in the list is the
                // template or its root.
                if (state.Value.UnderlyingData is SceneNodeState)
                {
                    string id = state.Value.ID;
                    // Deletions are left to m_ContextRoot_StateRemoved; only Created and Changed
                    // for cached states are handled here.
                    if (((state.Type == ModificationType.Created) || (state.Type == ModificationType.Changed))
                       && (m_ImageCache.ContainsKey(id)))
                    {
                        // properties changed require amending of current context
                        if (state.ChangedProperty == "Name")
                        {
                            // update name list state level1
                            ResetNameL1List();
                        }
                        else if (state.ChangedProperty == "Speed"
                            || state.ChangedProperty == "TriggerValue"
                            || state.ChangedProperty == "Size"
                            || state.ChangedProperty == "Scale"
                            || state.ChangedProperty == "Loop")
                        {
                            // skip the updating as no graphics will be changed
                        }
                        else
                        {
                            // forcing update of the item
                            m_ImageCache[id].ResetImages();
                        }
                        // The refresh and context update run for every property branch, including
                        // the ones that skip the cache reset.
                        previewImageCtrl.Refresh();    // refresh state image constently
                        // Refresh re-reads mesh and animation for the same selected state and
                        // raises ContextChange only when that state was disposed.
                        m_CurrentContext.Refresh();
                        // Called directly because Refresh does not raise ContextChange in the
                        // normal case, yet the trackbar and Properties Window must still follow
                        // the changed state.
                        m_CurrentContext_ContextChange(this, EventArgs.Empty);
                    }
                }
                else // other objects may need to be updated
                {
                    // A template-level change can affect every state, so all images, the ID set
                    // and the names are rebuilt.
                    UpdateChildren();

                    // update preview control with the data
                    m_AnimScrollTimer.Enabled = false;
                    // Stops a pending frame write before the animation properties are re-read, so
                    // a stale frame is not written onto the refreshed state.
                    m_IsAnimScrollTimerSet = false;
                    m_CurrentContext.Refresh();
                    SetPreviewControlAnimationProperties();
                }
            }
        }
        #region :: Timer ::

        /// <summary>
        /// Sets the trackbar range from the selected state's animation: no animation disables it,
        /// otherwise the frame count comes from the resource file and the start and end frames are
        /// clamped into 0..frameCount. Errors are reported, not thrown.
        /// </summary>
        private void SetPreviewControlAnimationProperties()
        {
            try
            {
                if (m_CurrentContext.Animation == null)
                {
                    previewImageCtrl.FramesCount = 0;
                    previewImageCtrl.FramesTrackbarEnabled = false;
                }
                else
                {
                    // The count is the last frame index; for example a file with 30 frames gives
                    // 29.
                    int frameCount = m_CurrentContext.Mesh.ResourceFile.NumberOfFrames - 1;
                    // A file reporting no frames gives -1, and the larger of the animation's end
                    // and start frames is used instead, so the range still covers the stored
                    // frames.
                    if (frameCount < 0)
                    {
                        frameCount = Math.Max(m_CurrentContext.Animation.EndFrame, m_CurrentContext.Animation.StartFrame);
                    }
                    previewImageCtrl.FramesTrackbarEnabled = true;
                    previewImageCtrl.FramesCount = frameCount;
                    // Worked case: with frameCount 29, an animation from -2 to 40 shows as start 0
                    // and end 29.
                    previewImageCtrl.StartFrame = Math.Max(m_CurrentContext.Animation.StartFrame, 0);
                    previewImageCtrl.EndFrame = Math.Min(m_CurrentContext.Animation.EndFrame, frameCount);
                }
            }
            catch (Exception ex)
            { 
                CReports.ReportError(ex); 
            }
        }
        
        /// <summary>
        /// Maps an integer scale step to a power of ten: 0 gives 1, 10 gives 10, -10 gives 0.1, and
        /// 5 gives about 3.16.
        /// </summary>
        private double GetRealScale(int scale)
        {
            return Math.Pow(10, (double)scale / 10);
        }

        /// <summary>
        /// Rounds an angle in degrees and wraps it into 0..360, both ends included.
        /// </summary>
        private int GetTransformedRotation(double rot)
        {
            int rotation = (int)Math.Round(rot);

            // Values already in 0..360 pass through unchanged, so 360 stays 360 rather than
            // becoming 0.
            if (rotation >= 0 && rotation <= 360)
            {
                return rotation;
            }

            // Integer division truncates toward zero, so i is the number of whole turns with the
            // sign of rotation.
            int i = rotation / 360;

            // Negative case: -30 gives i 0 and returns 360 - 30 = 330; -400 gives i -1 and returns
            // 720 - 400 = 320.
            if (rotation < 0)
            {
                return ((i - 1) * -360) + rotation;
            }
            else
            {
                // Positive case: 450 gives i 1 and returns 90; 720 gives i 2 and returns 0.
                return rotation - (i * 360);
            }
        }

        #endregion
        /// <summary>
        /// Assigns one image resource to every single state of the template in one root action and
        /// then refreshes the selected context. It does nothing without a resource file or while no
        /// state is selected.
        /// </summary>
        private void UpdateAllStatesGraphics(ResourceFile resFile)
        {
            if (resFile != null && m_CurrentContext.BcState != null)
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // Single states are snapshotted into StateParams before the call, so the
                    // action receives the current data of each state.
                    BCSceneNodeState[] bcStates = m_ContextRoot.AllSingleStates;
                    StateParams[] operationStates = new StateParams[bcStates.Length];
                    for (int s = 0; s < bcStates.Length; s++)
                    {
                        operationStates[s] = new StateParams(bcStates[s].Data);
                    }
                    // The last argument is passed as true to ActionFileToAll.
                    m_ContextRoot.PGWObject.ActionFileToAll(resFile.ID, operationStates, true);
                    // The selected state's mesh may have changed, so its context references are
                    // reloaded.
                    m_CurrentContext.Refresh();
                }
                catch (Exception ex)
                {
                    CReports.ReportError(ex);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Resolves a thumbnail XML payload to a resource file and applies it to all states; it
        /// throws when the file cannot be resolved or is not an image.
        /// </summary>
        private void UpdateAllStatesGraphics(string xmlThumbInfo)
        {
            ResourceFile resFile = grp.GetResourceFileFromThumbInfo(xmlThumbInfo);
            if (resFile == null)
            {
                throw new Exception("Unable to retrieve resource file: \r\n" + xmlThumbInfo);
            }
            // Only Image resources are accepted; any other type throws before any state is
            // modified.
            if (resFile.Type != ELDENIA.Arena3D.Design.ResourceType.Image)
            {
                throw new Exception("Invalid image format");
            }
            UpdateAllStatesGraphics(resFile);
        }

        /// <summary>
        /// Applies an image resource to one state through that state's own action, then reloads the
        /// selected context; errors are reported and the cursor restored.
        /// </summary>
        private void UpdateStateGraphics(BCSceneNodeState bcState, ResourceFile resFile)
        {
            if (resFile != null)
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // StateParams is built from the state's current data at the time of the call.
                    bcState.PGWObject.ActionFile(resFile.ID, new StateParams(bcState.Data));
                    m_CurrentContext.Refresh();
                }
                catch (Exception ex)
                {
                    CReports.ReportError(ex);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Same validation as the all-states overload, then applies the resource to the given state
        /// only.
        /// </summary>
        private void UpdateStateGraphics(BCSceneNodeState bcState, string xmlThumbInfo)
        {
            ResourceFile resFile = grp.GetResourceFileFromThumbInfo(xmlThumbInfo);
            if (resFile == null)
            {
                throw new Exception("Unable to retrieve resource file: \r\n" + xmlThumbInfo);
            }
            if (resFile.Type != ELDENIA.Arena3D.Design.ResourceType.Image)
            {
                throw new Exception("Invalid image format");
            }
            UpdateStateGraphics(bcState, resFile);
        }

        /// <summary>
        /// The first activation only clears m_InitFlag; later activations re-publish the selected
        /// state if the Properties Window shows another object.
        /// </summary>
        private void GraphicStyleEditor_Activated(object sender, EventArgs e)
        {
            // checking that current context was proper selected in the Properties Window
            if (!m_InitFlag)
            {
                UpdatePropertiesWindowContext();
            }
            // Cleared after the check, so the push happens from the second activation onward.
            m_InitFlag = false;
        }

        /// <summary>
        /// Publishes the selected state as the application's current object when the shared current
        /// object is set and has a different ID; errors are reported.
        /// </summary>
        private void UpdatePropertiesWindowContext()
        {
            try
            {
                // Skips the push before the first activation and while no state is selected.
                if (!m_InitFlag && m_CurrentContext.State != null)
                {
                    Application_CurrentObject currentObject = ssp.GetState(typeof(Application_CurrentObject)) as Application_CurrentObject;
                    // Publishing only on an ID mismatch avoids re-setting the shared state when it
                    // already points at this selection.
                    if ((currentObject != null) && (currentObject.Value != null) && (currentObject.Value.ID != m_CurrentContext.State.ID))
                    {
                        currentObject = new Application_CurrentObject(m_CurrentContext.BcState, this);
                        currentObject.IgnoreSender(this);
                        ssp.SetState(currentObject);  // update the current context in Properties Window
                    }
                }
            }
            catch (Exception ex)
            {
                CReports.ReportError(ex);
            }
        }
        
        /// <summary>
        /// Arms the one-shot timer on the first frame change after a write; later changes within
        /// the 200 ms window leave it running, so one write covers them all.
        /// </summary>
        private void UpdateAnimationScrollTimer()
        {
            if (!m_IsAnimScrollTimerSet)
            {
                m_IsAnimScrollTimerSet = true;
                m_AnimScrollTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Keeps Dirty equal to whether the history position differs from the one recorded at the
        /// last apply.
        /// </summary>
        private void m_history_Updated(ActionHistory sender, ActionHistoryUpdateType updateType)
        {
            switch (updateType)
            {
                case ActionHistoryUpdateType.GlobalReset:
                    {
                        // After a reset that leaves fewer entries than the recorded index, for
                        // example an index of 5 with 3 remaining entries, the saved point no
                        // longer exists and is set to -1.
                        if (m_historyApplyChangesIndex > m_history.Count - 1)
                        {
                            m_historyApplyChangesIndex = -1;
                        }
                        break;
                    }
                case ActionHistoryUpdateType.ActionUndone:
                case ActionHistoryUpdateType.ActionDone:
                    {
                        // Back at the applied position counts as clean, whether reached by undo or
                        // redo; any other position is dirty.
                        if (this.m_historyApplyChangesIndex == this.History.LastDoneIndex)
                        {
                            if (this.Dirty)
                            {
                                this.Dirty = false;
                            }
                        }
                        else
                        {
                            // Dirty is only written when it actually changes, so setting it does
                            // not repeat for every history step.
                            if (!this.Dirty)
                            {
                                this.Dirty = true;
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Resets every cached image, then rebuilds the ID set and control rows, then the level-1
        /// names; the names must come last because they read the same States collection after the
        /// update.
        /// </summary>
        private void UpdateChildren()
        {
            // update states images
            foreach (string id in m_ImageCache.Keys)
            {
                // Resetting rather than recreating keeps each entry's FrameBeginSelected value.
                m_ImageCache[id].ResetImages();
            }
            UpdateStatesSet();
            ResetNameL1List();
        }

        /// <summary>
        /// Drops a removed state from the cache, the name list and the control, and detaches its
        /// selection handler; states without a cache entry are ignored.
        /// </summary>
        private void m_ContextRoot_StateRemoved(BCSceneNodeState bcState)
        {
            try
            {
                string id = bcState.ID;
                if (m_ImageCache.ContainsKey(id))
                {
                    // Images are released before the entry is removed from the dictionary.
                    m_ImageCache[id].ResetImages();
                    m_ImageCache.Remove(id);
                    ResetNameL1List();
                    previewImageCtrl.Remove(id);
                    // The handler is removed here because later UnSubscribeAllStates calls only
                    // see states still held by the root.
                    if (bcState != null) { bcState.SelectedChanged -= new Action<BCStyleClassObjectBase>(SelectedObjectChangedHandler); }
                }
            }
            catch (Exception ex)
            {
                CReports.ReportError(ex);
            }
        }

        /// <summary>
        /// Adds a new state to the editor only when its owner is one of the related objects, that
        /// is this template or its root; states of other templates are ignored.
        /// </summary>
        private void m_ContextRoot_StateAdded(BCSceneNodeState bcState)
        {
            try
            {
                SceneNodeState state = (SceneNodeState)bcState.UnderlyingData;
                // The owner test uses the related ID list, which holds the template and root IDs.
                if (m_RelatedDataObjectIDList.Contains(state.OwnerID))
                {
                    string id = state.ID;
                    // The new ID joins the related list so later modification notices for it pass
                    // the filter.
                    m_RelatedDataObjectIDList.Add(id);
                    // A new cache entry is created unconditionally, replacing any existing entry
                    // with the same ID.
                    m_ImageCache[id] = new ImageCacheItem(state.Mesh, new CreatePreviewImageCommand(grp.SnapshotMaker.GetMeshSnapshot));
                    ResetNameL1List();
                    previewImageCtrl.Add(id);
                    // Matches the subscription SubscribeAllStates gives states present at
                    // construction.
                    if (bcState != null) { bcState.SelectedChanged += new Action<BCStyleClassObjectBase>(SelectedObjectChangedHandler); }
                }
            }
            catch (Exception ex)
            {
                CReports.ReportError(ex);
            }
        }

        /// <summary>
        /// Rebuilds everything after the root reloads its children and then restores the previous
        /// selection by state ID, falling back to row 0 when that state is gone or nothing was
        /// selected.
        /// </summary>
        private void m_ContextRoot_ChildrenRefreshed(BCSceneNodeTemplateRoot obj)
        {
            // store selected item; the cache's key order need not follow the control's rows, so the
            // ID is taken from the current context, the state shown at the selected row
            string selectedItemId = null;

            // check the index
            if (previewImageCtrl.SelectedItemIndex >= 0 && m_CurrentContext.State != null)
            {
                // Taken before UpdateChildren, which may change the row order.
                selectedItemId = m_CurrentContext.State.ID;
            }

            // refresh states
            UpdateChildren();

            // update subscriptions
            UnSubscribeAllStates();
            // Unsubscribing first keeps states that survive the refresh from ending up with two
            // handlers.
            SubscribeAllStates();

            // Default row when the old selection cannot be found.
            int itemIndex = 0;

            // restore the items selection
            if (selectedItemId != null && m_ImageCache.ContainsKey(selectedItemId))
            {
                // Matching is case-insensitive here, unlike the exact comparison in
                // SelectStateByID.
                for (int sid = 0; sid < DataObject.Data.States.Count; sid++)
                {
                    if (string.Compare(DataObject.Data.States[sid].ID, selectedItemId, true) == 0)
                    {
                        itemIndex = sid;
                        break;
                    }
                }
            }

            // update accordingly
            previewImageCtrl.SelectedItemIndex = itemIndex;
        }

        /// <summary>
        /// Runs on each selection change: it cancels any pending frame write for the previous
        /// state, reloads the trackbar range for the new one, and publishes it to the Properties
        /// Window.
        /// </summary>
        private void m_CurrentContext_ContextChange(object sender, EventArgs args)
        {
            // Disabling the timer before resetting the flag prevents a tick from writing the old
            // trackbar values into the newly selected state.
            m_AnimScrollTimer.Enabled = false;
            m_IsAnimScrollTimerSet = false;
            SetPreviewControlAnimationProperties();
            UpdatePropertiesWindowContext();
        }

        /// <summary>
        /// Records which handle is active on the selected state's cache entry, so the timer writes
        /// the matching frame and GetStatePreviewByID knows where the images are positioned.
        /// </summary>
        private void previewImageCtrl_TrackbarSelectionChanged(object sender, System.EventArgs e)
        {
            // Requires a selected state; with State null this line throws.
            m_ImageCache[m_CurrentContext.State.ID].FrameBeginSelected = this.previewImageCtrl.StartFrameSelected;
            UpdateAnimationScrollTimer();
        }

        /// <summary>
        /// Keeps the start frame at or below the end frame by moving the handle that is not being
        /// dragged, then records the active handle and arms the delayed write.
        /// </summary>
        private void previewImageCtrl_FrameChanged(FrameEventArgs args)
        {
            // Example: dragging the start handle to 20 while the end is at 15 sets the end to 20;
            // dragging the end to 10 while the start is at 15 sets the start to 10.
            if (args.EndFrame < args.StartFrame)
            {   // Always keep start frame <= end frame
                if (previewImageCtrl.StartFrameSelected)
                {
                    previewImageCtrl.EndFrame = previewImageCtrl.StartFrame;
                }
                else if (previewImageCtrl.EndFrameSelected)
                {
                    previewImageCtrl.StartFrame = previewImageCtrl.EndFrame;
                }
            }

            m_ImageCache[m_CurrentContext.State.ID].FrameBeginSelected = this.previewImageCtrl.StartFrameSelected;
            UpdateAnimationScrollTimer();
        }

        /// <summary>
        /// Writes the delayed frame edit to the selected state: the start frame when the start
        /// handle is active, otherwise the end frame, then redraws the control.
        /// </summary>
        private void m_AnimScrollTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Cleared first so a frame change after this point arms a new tick.
            m_IsAnimScrollTimerSet = false;
            // Reads the selected state at tick time, which is why selection changes stop the timer
            // before switching.
            ImageCacheItem ici = m_ImageCache[m_CurrentContext.State.ID];
            if (ici.FrameBeginSelected)
            {
                m_CurrentContext.BcState.PGWObject.FrameBegin = previewImageCtrl.StartFrame;
            }
            else
            {
                m_CurrentContext.BcState.PGWObject.FrameEnd = previewImageCtrl.EndFrame;
            }
            previewImageCtrl.Refresh();
        }

        // SelectedItemChanged()
        private void PreviewImageCtrl_SelectedItemChanged(object sender, ItemSelectedArgs args)
        {
            // The as cast yields null for an item that is not a state, which clears the context
            // and disables the trackbar.
            m_CurrentContext.SetContext(m_ContextRoot[args.Item] as BCSceneNodeState);
        }

        /// <summary>
        /// Selects the first state matching the names chosen in the selectors and throws if none
        /// matches. With segmented names and an empty level-2 choice it matches by level-1 prefix;
        /// otherwise it builds the full name and matches it exactly, ignoring case.
        /// </summary>
        private void previewImageCtrl_SelectedNameChanged(object sender, SegmentedNameSelectedArgs args)
        {
            string name;
            bool exactSearch = true;
            if (m_UseSegmentedNames)
            {
                // An empty level-2 choice means any state under this level-1 name is acceptable.
                if (String.IsNullOrEmpty(args.ItemL2)) 
                { 
                    exactSearch = false;
                    name = args.ItemL1; 
                }
                else
                {
                    // VALUE_ALL stands for a name with no level-2 part and is passed as null; any
                    // other choice is turned from its localized text back into the stored level-2
                    // name.
                    BCSceneNodeState.FullNameFromSegmentedName(args.ItemL1, args.ItemL2 == VALUE_ALL ? null : BCSceneNodeState.GetL2NameFromLocalizedName(args.ItemL2), out name);
                }
            }
            else
            { 
                name = args.ItemL1; 
            }
            if (exactSearch)
            {
                // Exact mode compares whole names case-insensitively, and the first match in
                // States order wins.
                for (int i = 0; i < this.DataObject.Data.States.Count; i++)
                {
                    if (string.Compare(this.DataObject.Data.States[i].Name, name, true) == 0)
                    {
                        previewImageCtrl.SelectedItemIndex = i;
                        return;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.DataObject.Data.States.Count; i++)
                {
                    // Prefix mode accepts a name equal to the level-1 text or starting with it
                    // followed by "¦"; for example choosing "Busy" matches "Busy" or any name
                    // beginning with "Busy¦".
                    if ((string.Compare(this.DataObject.Data.States[i].Name, name, true) == 0) ||
                        (this.DataObject.Data.States[i].Name.StartsWith(name + "¦")))
                    {
                        previewImageCtrl.SelectedItemIndex = i;
                        return;
                    }
                }
            }
            // Reached only when no state matches; the exception goes to the control that raised
            // the event.
            throw new Exception(string.Format("Cannot find '{0}' in the template's states collection", name));
        }

        /// <summary>
        /// Handles drops on a state row: thumbnail XML or a data-store ResourceFile assigns an
        /// image to that state or, with ApplyToAll, to every state; a toolbox item adds a new
        /// state. Errors are reported and the cursor restored.
        /// </summary>
        private void PreviewImageCtrl_DragDropItem(object sender, DragItemArgs args)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // A drop outside any item does nothing.
                if (string.IsNullOrEmpty(args.Item)) { return; }
                DragEventArgs dragArgs = args.DragArgs;

                // special check for update all of the data
                if (args.ApplyToAll)
                {
                    // check existing images
                    bool empty = true;
                    // Before overwriting all states, the user is warned once if any state already
                    // has a resource file that is not an application resource.
                    foreach (SceneNodeState sns in this.DataObject.Data.States)
                    {
                        // The empty flag turns false after the first warning, so the prompt
                        // appears at most once however many states qualify.
                        if (empty && sns.Mesh.ResourceFile != null && !sns.Mesh.ResourceFile.IsApplicationResource)
                        {
                            // Answering No cancels the whole drop before any data is read.
                            if (CReports.ReportInfo("Do you really want to assign this image to all states and overwrite existing images?",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                            {
                                return;
                            }
                            empty = false;
                        }
                    }
                }

                // checking data
                if (dragArgs.Data.GetDataPresent(Thumbnails.DATA_FORMAT))
                {
                    // The assignment runs inside a progress label; both branches resolve the same
                    // thumbnail payload and differ only in how many states receive it.
                    ELDENIA.ADK.UI.CProgress.ShowLabel(CServiceManager.Instance.ApplicationResourceReader.GetString("", "PGWSceneNodeTemplateRoot.AssigningImage"), p => 
                        {
                            string xmlThumbInfo = dragArgs.Data.GetData(Thumbnails.DATA_FORMAT) as string;
                            if (args.ApplyToAll)
                            {
                                UpdateAllStatesGraphics(xmlThumbInfo);
                            }
                            else
                            {
                                // The item ID is looked up on the root; a null result skips the
                                // assignment.
                                BCSceneNodeState bcState = (BCSceneNodeState)m_ContextRoot[args.Item];
                                if (bcState != null)
                                {
                                    UpdateStateGraphics(bcState, xmlThumbInfo);
                                }
                            }
                        }
                    );
                }
                else if (dragArgs.Data.GetDataPresent(DtoHelper.FormatName))
                {
                    // The second accepted format carries data-store items; only the first item is
                    // considered.
                    ELDENIA.ADK.UI.CProgress.ShowLabel("Assigning image...", p =>
                        {
                            DataItem[] items = DtoHelper.DataItemsFromDataObject(dragArgs.Data);
                            // The first item must describe a ResourceFile by full class name
                            // before it is looked up in the document.
                            if (items != null && items.Length > 0 && string.Compare(items[0].FullClassName, typeof(ResourceFile).FullName) == 0)
                            {
                                ResourceFile resFile = ((DataAccessPort)dasp.DocumentPort).DocumentRoot.GetObjectByID(items[0].DataID) as ResourceFile;
                                // Non-image resources are silently ignored here, while the
                                // thumbnail path throws for them.
                                if (resFile.Type == ELDENIA.Arena3D.Design.ResourceType.Image)
                                {
                                    // Processing for all states
                                    if (args.ApplyToAll)
                                    {
                                        UpdateAllStatesGraphics(resFile);
                                    }
                                    else
                                    {
                                        BCSceneNodeState bcState = (BCSceneNodeState)m_ContextRoot[args.Item];
                                        if (bcState != null)
                                        {
                                            UpdateStateGraphics(bcState, resFile);
                                        }
                                    }
                                }
                            }
                        }
                    );
                }
                else if (dragArgs.Data.GetDataPresent(typeof(ToolboxType)))
                {
                    // A toolbox item adds a state whose default name the root derives from the
                    // item's type.
                    ToolboxType tbt = dragArgs.Data.GetData(typeof(ToolboxType)) as ToolboxType;
                    string name = m_ContextRoot.CreateDefaultName(tbt.Type);
                    // A null default name means no state is added.
                    if (name != null)
                    {
                        m_ContextRoot.ActionAddState(name);
                    }
                }
            }
            catch (Exception ex)
            {
                CReports.ReportError(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Sets the drag effect to Copy for the same three formats DragDropItem accepts, limited to
        /// image resources, and to None otherwise, including when a check throws.
        /// </summary>
        private void PreviewImageCtrl_DragOverItem(object sender, DragItemArgs args)
        {
            DragDropEffects effect = DragDropEffects.None;
            // An exception in a check is reported and the effect stays None.
            try
            {
                if (!string.IsNullOrEmpty(args.Item))
                {
                    if (args.DragArgs.Data.GetDataPresent(Thumbnails.DATA_FORMAT))
                    {
                        // check if the drop data is our XML format
                        string xmlThumbInfo = args.DragArgs.Data.GetData(Thumbnails.DATA_FORMAT) as string;
                        // For thumbnails the resource type is inferred from the source file
                        // extension, without resolving the full resource file as the drop does.
                        string sourceFileName = Thumbnails.GetSourceFileName(xmlThumbInfo);
                        ResourceType rtype = GraphicResourceProvider.GetResourceTypeByFileExtension(sourceFileName);
                        if (rtype == ResourceType.Image)
                        {
                            effect = DragDropEffects.Copy;
                        }
                    }
                    else if (args.DragArgs.Data.GetDataPresent(DtoHelper.FormatName))
                    {
                        DataItem[] items = DtoHelper.DataItemsFromDataObject(args.DragArgs.Data);
                        if (items != null && items.Length > 0 && string.Compare(items[0].FullClassName, typeof(ResourceFile).FullName) == 0)
                        {
                            ResourceFile resFile = ((DataAccessPort)dasp.DocumentPort).DocumentRoot.GetObjectByID(items[0].DataID) as ResourceFile;
                            if (resFile.Type == ELDENIA.Arena3D.Design.ResourceType.Image)
                            { 
                                effect = DragDropEffects.Copy;
                            }
                        }
                    }
                    else if (args.DragArgs.Data.GetDataPresent(typeof(ToolboxType)))
                    {
                        // Toolbox items are accepted on any row without further checks.
                        effect = DragDropEffects.Copy;
                    }
                }
            }
            catch (Exception ex)
            {
                CReports.ReportError(ex);
            }
            // Set after the try block, so the effect is always written.
            args.DragArgs.Effect = effect;
        }

        /// <summary>
        /// Adds a state for an object placed in insert mode and ends insert mode unless
        /// multi-insert is active.
        /// </summary>
        private void PreviewImageCtrl_ObjectInserted(object sender, InsertObjectArgs args)
        {
            try
            {
                string name = m_ContextRoot.CreateDefaultName(args.ObjectType);
                if (name != null)
                {
                    m_ContextRoot.ActionAddState(name);
                }
                // single insert operation
                if (args.IsMultiInsertApplied == false)
                {
                    // A single insert ends here by clearing the shared toolbox selection.
                    ClearToolboxSelection();   // cancels previous selection
                }
            }
            catch (Exception exc)
            {
                CReports.ReportError(exc);
            }
        }

        #region :: INavigationService ::

        public string ID
        {
            get { return EditorWindowID; }
        }

        /// <summary>
        /// The editor's parent in navigation is its editor windows service provider.
        /// </summary>
        public INavigationService ParentService
        {
            get { return this.m_serviceprovider; }
        }

        public NavigationServicePriority Priority
        {
            get { return NavigationServicePriority.Default; }
        }

        /// <summary>
        /// Handles navigation aimed at this editor or at no particular service by selecting the
        /// addressed state. It also returns true for a path addressed to this editor with no
        /// navigation attributes even when no state matches, and false in every other case.
        /// </summary>
        public bool NavigateObject(NavigationInfo navigationInfo)
        {
            bool result = false;
            if (navigationInfo != null && navigationInfo.NavigationPath != null)
            {
                // A null service ID means any service may handle the path; a non-null one must
                // equal EditorWindowID exactly, case included.
                string serviceID = navigationInfo.NavigationPath.NavigationServiceID;
                string objectID = navigationInfo.NavigationPath.DataObjectID;

                // check for correct object
                if ((serviceID == null) || (string.Compare(serviceID, EditorWindowID, false) == 0))
                {
                    // A successful selection wins; otherwise only an explicitly addressed path
                    // without attributes still counts as handled.
                    if (SelectStateByID(objectID))
                        result = true;

                    else if ((serviceID != null) && (navigationInfo.NavigationPath.NavigationAttributes.Count <= 0))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Selects the row of the state with this ID and returns whether it was found; the ID must
        /// be in the related list and match a state ID exactly.
        /// </summary>
        public bool SelectStateByID(string stateID)
        {
            // The related list check also rejects the template and root IDs in effect, since those
            // never equal a state ID in the loop below.
            if ((stateID != null) && (m_RelatedDataObjectIDList.Contains(stateID)))
            {
                for (int i = 0; i < this.DataObject.Data.States.Count; i++)
                {
                    // The row index equals the position in States because the control was filled
                    // in that order.
                    if (this.DataObject.Data.States[i].ID == stateID)
                    {
                        previewImageCtrl.SelectedItemIndex = i;
                        return true;
                    }
                }
            }
            return false;
        }

        public NavigationInfo CreateNavigationInfo(object targetObject)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region :: IActionHistoryContext  ::
        /// <summary>
        /// History is enabled only while the simulation is stopped.
        /// </summary>
        public bool IsHistoryEnabled
        {
            get
            {
                return asp.IsSimulationStopped();
            }
        }

        public ActionHistory History
        {
            get { return m_history; }
        }

        /// <summary>
        /// The template ID is the root of every history path, and GetContextByRootPath maps it back
        /// to the root's PGW object.
        /// </summary>
        public ActionHistoryPath GetRootPath()
        {
            return new ActionHistoryPath(DataObject.ID);
        }

        /// <summary>
        /// Resolves a history path to the object that replays actions: the template ID selects the
        /// root's PGW object, otherwise a state whose name matches the path, ignoring case. Returns
        /// null when nothing matches.
        /// </summary>
        public object GetContextByRootPath(ActionHistoryPath path, string objName = null)
        {
            // Main PGW
            if (string.Compare(path.Path, DataObject.ID, true) == 0)
            {
                return m_ContextRoot.PGWObject;
            }
            // child pgw
            BCStyleClassObjectBase[] states = m_ContextRoot.AllStates;
            // State paths are matched by name, so the first of two states with the same name wins.
            foreach (BCStyleClassObjectBase state in states)
            {
                if (string.Compare(state.Data.Name, path.Path, true) == 0)
                {
                    return state.PGWObject;
                }
            }
            return null;
        }
        #endregion

        #region :: Designer ::

        /// <summary>
        /// Releases designer components first, then the editor's own subscriptions and caches, then
        /// the base window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs for both disposing values; EditorDispose itself does nothing unless disposing
            // is true.
            EditorDispose(disposing);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: creates the preview control with its initial frame range, docks it to
        /// fill the window and wires its events to this editor's handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.previewImageCtrl = new PreviewImageControl();
            this.SuspendLayout();
            // 
            // previewImageCtrl
            // 
            this.previewImageCtrl.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.previewImageCtrl.DefaultPreviewImageLarge = null;
            this.previewImageCtrl.DefaultPreviewImageSmall = null;
            this.previewImageCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewImageCtrl.EndFrame = 50;
            this.previewImageCtrl.EndFrameSelected = false;
            this.previewImageCtrl.FramesCount = 100;
            this.previewImageCtrl.FramesTrackbarEnabled = true;
            this.previewImageCtrl.Location = new System.Drawing.Point(0, 0);
            this.previewImageCtrl.MinimumSize = new System.Drawing.Size(0, 250);
            this.previewImageCtrl.Name = "previewImageCtrl";
            this.previewImageCtrl.NavigationPanelWidth = 100;
            this.previewImageCtrl.Orientation = default(CameraViewType);
            this.previewImageCtrl.SelectedItemIndex = -1;
            this.previewImageCtrl.Size = new System.Drawing.Size(783, 295);
            this.previewImageCtrl.StartFrame = 5;
            this.previewImageCtrl.StartFrameSelected = true;
            this.previewImageCtrl.StateLabel = "State:";
            this.previewImageCtrl.TabIndex = 0;
            this.previewImageCtrl.SelectedItemChanged += new SelectedItemChangedHandler(this.PreviewImageCtrl_SelectedItemChanged);
            this.previewImageCtrl.SelectedNameChanged += new SelectedNameChangedHandler(this.previewImageCtrl_SelectedNameChanged);
            this.previewImageCtrl.DragOverItem += new DragItemHandler(this.PreviewImageCtrl_DragOverItem);
            this.previewImageCtrl.DragDropItem += new DragItemHandler(this.PreviewImageCtrl_DragDropItem);
            this.previewImageCtrl.ObjectInserted += new ObjectInsertedHandler(this.PreviewImageCtrl_ObjectInserted);
            this.previewImageCtrl.FrameChanged += new Action<FrameEventArgs>(this.previewImageCtrl_FrameChanged);
            this.previewImageCtrl.TrackbarSelectionChanged += new System.EventHandler(this.previewImageCtrl_TrackbarSelectionChanged);
            // 
            // GraphicStyleEditor
            // 
            this.AutoApply = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(783, 564);
            this.Controls.Add(this.previewImageCtrl);
            this.Name = "GraphicStyleEditor";
            this.Text = "Graphic Style Editor";
            this.Activated += new System.EventHandler(this.GraphicStyleEditor_Activated);
            this.ResumeLayout(false);
        }

        #endregion

        #region :: DataContextInfo ::

        /// <summary>
        /// Holds the selected state and references derived from it: its business object, data, mesh
        /// and the mesh's animation. SetContext replaces them and raises ContextChange, while
        /// Refresh reloads them in place.
        /// </summary>
        private class DataContextInfo
        {
            public delegate void ContextChangeHandler(object sender, EventArgs args);

            /// <summary>
            /// Raised by SetContext, including the null context set by Refresh when the state was
            /// disposed; Refresh's normal path does not raise it.
            /// </summary>
            public event ContextChangeHandler ContextChange;

            public CameraViewType CameraView;

            /// <summary>
            /// Null when nothing is selected; editor handlers that index the cache by State.ID need
            /// it set.
            /// </summary>
            public SceneNodeState State { get; private set; }

            public Mesh Mesh { get; private set; }

            public MeshAnimation Animation { get; private set; }

            public BCSceneNodeState BcState { get; private set; }

            public ApplicationGraphicResourceType GraphicResourceType { get; private set; }

            /// <summary>
            /// Starts with no selection; BcState is left at its default of null.
            /// </summary>
            public DataContextInfo(ApplicationGraphicResourceType graphicResourceType)
            {
                GraphicResourceType = graphicResourceType;
                State = null;
                Mesh = null;
                Animation = null;
                CameraView = default(CameraViewType);
            }

            /// <summary>
            /// Derives State, Mesh and Animation from the business object, or clears all three when
            /// it is null.
            /// </summary>
            private void SetReferencesInternal(BCSceneNodeState bcState)
            {
                BcState = bcState;
                if (bcState != null)
                {
                    State = bcState.Data;
                    Mesh = State.Mesh;
                    // Animation can be null for a mesh without one, which disables the trackbar in
                    // SetPreviewControlAnimationProperties.
                    Animation = Mesh.Animation;
                }
                else
                {
                    State = null;
                    Mesh = null;
                    Animation = null;
                }
            }

            /// <summary>
            /// Replaces the context and always notifies, even when the same state is set again.
            /// </summary>
            public void SetContext(BCSceneNodeState bcState)
            {
                SetReferencesInternal(bcState);
                // The delegate is copied to a local before the null check, so an unsubscribe
                // between the check and the call cannot leave a null handler.
                ContextChangeHandler handler = ContextChange;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Does nothing without a selection; for a disposed state it clears the context and
            /// notifies, otherwise it reloads mesh and animation silently from the same business
            /// object.
            /// </summary>
            public void Refresh()
            {
                if (State != null)
                {
                    // A disposed state must not be read, so the context is cleared through
                    // SetContext to tell listeners.
                    if (State.IsDisposed)
                    {
                        SetContext(null);
                    }
                    else
                    {
                        // Mesh and Animation are re-read because an image assignment can replace
                        // them while the selected state stays the same.
                        SetReferencesInternal(BcState);
                    }
                }
            }
        }

        #endregion
    }
}
