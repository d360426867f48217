/*
 * Manages two sets of UI objects. Resident UIs live in one list and are looked up by exact type
 * and id. They are opened from AssetCache prefabs, hidden for reuse when their type is pooled and
 * destroyed otherwise, and re-sorted by canvas sortingOrder after each change. Named panels are
 * instantiated from Resources paths listed in a JSON config and cached one per name. When shown, a
 * panel goes into the shown-panel map or onto a pause/resume stack, according to its show mode.
 * OnInit creates the panel maps and StartUi reads the config, and by-name loads need both first.
 */
using System;
using System.Collections.Generic;
using EvviDor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace EvviDor.Client {
    public class UIManager : BaseManager {

        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed manager.
        /// </summary>
        public static UIManager instance;
        /// <summary>
        /// Shared by every sort of the resident list; it orders UIs from the highest canvas
        /// sortingOrder down.
        /// </summary>
        public static UIComparer comparer = new UIComparer();
        
        /// <summary>
        /// 所有的panel的槽
        /// </summary>
        private Dictionary<ushort, BaseUiew> _allPanelDic;
        /// <summary>
        /// 当前正在展示的Panel的槽
        /// </summary>
        private Dictionary<ushort, BaseUiew> _curShowPanelDic;
        /// <summary>
        /// Panel栈，保存显示状态的Panel
        /// </summary>
        private Stack<BaseUiew> _panelStack;
        /// <summary>
        /// Holds resident UIs, both displayed ones and hidden pooled ones. FindUI returns the first
        /// match, so the order left by the last sort decides which of two equal matches wins.
        /// </summary>
        private List<BaseUiew> _liveUis;
        /// <summary>
        /// Panel prefab paths by name, read from the panel config.
        /// </summary>
        private Dictionary<UIPanelName, string> _panelPathDic;

        /// <summary>
        /// Only the stack and the resident list are made here. The panel maps come from OnInit and
        /// the path map from StartUi, so by-name panel calls throw a NullReferenceException before
        /// those run.
        /// </summary>
        public UIManager(GameController controller) : base(controller) {

            instance = this;

            _panelStack = new Stack<BaseUiew>();
            _liveUis = new List<BaseUiew>();
        }

        /// <summary>
        /// Shape of the panel config text that JsonUtility fills: a list of name and path pairs.
        /// </summary>
        [Serializable]
        private class UIPanelNameJson
        {
            public List<UIPanelInfo> InfoList = new List<UIPanelInfo>();
        }

        #region API
        public override void OnInit() {
            // Calling this again replaces both maps, forgetting cached and shown panels without
            // exiting or destroying their objects.
            _allPanelDic = new Dictionary<ushort, BaseUiew>();
            _curShowPanelDic = new Dictionary<ushort, BaseUiew>();
        }

        /// <summary>
        /// 打开UI界面
        /// </summary>
        /// <param name="panelName"></param>
        public void SpawnUIPanel(UIPanelName panelName) {
            // Fetches or creates the panel and marks it hidden without entering it, so the next
            // ShowUIPanel in Normal or HideOther mode calls OnEnter on it. A panel that is already
            // displayed is also marked hidden here.
            if (panelName == UIPanelName.None) {
                return;
            }
            BaseUiew panel = LoadPanelFromAllPanelCatch(panelName);
            if (panel != null) {
                panel.uiewState = UIState.Hide;
            }
        }

        public void TestUi() {
        }

        #region Resident UI
        public void AddUI<T>(T ui)where T:BaseUiew {
            if (!_liveUis.Contains(ui)) {
                _liveUis.Add(ui);
            }
        }

        public void RemoveUI<T>(T ui)where T:BaseUiew {
            // Only stops tracking: no lifecycle callback runs and the object is not destroyed.
            _liveUis.Remove(ui);
        }

        public T FindUI<T>(int id = 0)where T:BaseUiew {
            Type t = typeof(T);
            for (int i = 0; i < _liveUis.Count; i++) {
                BaseUiew iobj = _liveUis[i];
                // GetType is compared exactly, so an instance of a subclass of T is not found when
                // searching for T.
                if (iobj.GetType() == t && id == iobj.id) {
                    return (T)iobj;
                }
            }
            return default(T);
        }

        /// <summary>
        /// A hidden UI is reactivated and resumed, and a missing one is instantiated from the
        /// AssetCache prefab named by BaseUiew&lt;T&gt;'s static names and then tracked. Both cases
        /// then share the enter, current and sort steps below. A displayed UI is returned
        /// untouched, with no second OnEnter.
        /// </summary>
        public T OpenUI<T>(int id = 0)where T:BaseUiew<T> {
            var ui = this.FindUI<T>(id);
            // Unity's bool conversion makes this false for both null and destroyed objects.
            if (ui) {
                if (ui.uiewState == UIState.Hide) {
                    ui.gameObject.SetActive(true);
                    ui.OnResume();
                } else {
                    return ui;
                }
            } else {
                var prefab = AssetCache.GetUiAsset<T>(BaseUiew<T>.typeName, BaseUiew<T>.pathName);
                // If AssetCache cannot supply a prefab, OpenUI returns null without changing any
                // state.
                if (!prefab) {
                    return null;
                }
                ui = GameObject.Instantiate<T>(prefab);
                ui.OnSpawn();

                _liveUis.Add(ui);
            }
            ui.OnEnter();
            // current holds the last instance of T opened through here; ShowUI does not update it.
            BaseUiew<T>.current = ui;
            ui.uiewState = UIState.Display;

            _liveUis.Sort(comparer);
            return ui;
        }

        public void CloseUI<T>(int id = 0)where T:BaseUiew<T> {
            var ui = this.FindUI<T>(id);
            if (ui) {
                this.CloseUI(ui);
            }
        }

        /// <summary>
        /// A UI not in the resident list is ignored. Pooled types are only hidden and stay tracked,
        /// so OpenUI or ShowUI can reuse them; closing one that is already hidden returns before
        /// OnExit. Other types get OnClose and are destroyed and untracked, and OnExit still runs
        /// on them because Unity defers Destroy to the end of the frame.
        /// </summary>
        public void CloseUI<T>(T ui)where T:BaseUiew<T> {
            if (!_liveUis.Contains(ui)) {
                return;
            }

            var type = ui.uiewType;
            if (type.pool) {
                if (ui.uiewState == UIState.Display) {
                    ui.OnHide();
                    ui.uiewState = UIState.Hide;
                    ui.gameObject.SetActive(false);
                } else {
                    return;
                }
            } else {
                ui.OnClose();
                GameObject.Destroy(ui.gameObject);
                _liveUis.Remove(ui);
            }
            ui.OnExit();

            _liveUis.Sort(comparer);
        }

        /// <summary>
        /// Only a tracked UI in the Hide state is changed, getting OnResume then OnEnter as in
        /// OpenUI. Nothing is loaded, so an untracked UI gives null.
        /// </summary>
        public T ShowUI<T>(int id = 0)where T:BaseUiew<T> {
            var ui = this.FindUI<T>(id);
            if (ui && ui.uiewState == UIState.Hide) {
                ui.uiewState = UIState.Display;
                ui.gameObject.SetActive(true);
                ui.OnResume();
                ui.OnEnter();

                _liveUis.Sort(comparer);
            }
            return ui;
        }

        /// <summary>
        /// Hiding works for pooled and non-pooled types alike, skips OnExit unlike CloseUI, and
        /// leaves the UI tracked.
        /// </summary>
        public void HideUI<T>(T ui)where T:BaseUiew<T> {
            if (!_liveUis.Contains(ui)) {
                return;
            }

            if (ui.uiewState == UIState.Display) {
                ui.OnHide();
                ui.uiewState = UIState.Hide;
                ui.gameObject.SetActive(false);

                _liveUis.Sort(comparer);
            }
        }

        public void HideUI<T>(int id = 0)where T:BaseUiew<T> {
            var ui = this.FindUI<T>(id);
            if (ui) {
                this.HideUI(ui);
            }
        }
        #endregion Resident UI

        /// <summary>
        /// 显示UI界面
        /// </summary>
        /// <param name="panelName"></param>
        public void ShowUIPanel(UIPanelName panelName) {
            if (panelName == UIPanelName.None) {
                return;
            }
            BaseUiew panel = LoadPanelFromAllPanelCatch(panelName);
            if (panel == null) {
                return;
            }


            // With IsClearOther set, every stacked and shown panel is exited and forgotten before
            // this one is placed.
            if (panel.uiewType.IsClearOther) {
                ClearOther();
            }

            //判断这个贴片是什么展示类型的, 非反向切换类型, 反向切还类型
            switch (panel.uiewType.UiPanelShowMode) {
                case UIPanelShowMode.Normal:
                    LoadUiToCurrentCatch(panelName, panel);
                    break;
                case UIPanelShowMode.ReverseChange:
                    PushUiToStack(panel);
                    break;
                case UIPanelShowMode.HideOther:
                    EnterUiAndExitOther(panelName, panel);
                    break;
            }
        }

        /// <summary>
        /// 关闭UI界面
        /// </summary>
        /// <param name="panelName"></param>
        public void CloseUIPanel(UIPanelName panelName) {
            // Only a panel already in the cache can be closed; a name that was never loaded is
            // ignored.
            BaseUiew panel;
            _allPanelDic.TryGetValue((ushort)panelName, out panel);
            if (panel == null) {
                return;
            }

            switch (panel.uiewType.UiPanelShowMode) {
                case UIPanelShowMode.Normal:
                    ExitUIPanel(panelName, panel);
                    break;
                case UIPanelShowMode.ReverseChange:
                    // Pops whatever is on top of the stack, which need not be the named panel.
                    PopUIPanel();
                    break;
                case UIPanelShowMode.HideOther:
                    ExitUiAndEenterOther(panelName, panel);
                    break;
            }
        }

        public BaseUiew GetUIPanel(UIPanelName panelName) {
            BaseUiew result;
            // Reads the cache only; a panel not yet loaded gives null rather than being created.
            _allPanelDic.TryGetValue((ushort)panelName, out result);
            return result;
        }
        #endregion

        #region Load Panel

        private void LoadUiToCurrentCatch(UIPanelName panelName, BaseUiew panel) {
            // OnEnter runs only for a hidden panel, so showing a displayed panel again just
            // re-registers it.
            if (panel.uiewState == UIState.Hide) {
                panel.OnEnter();
            }

            ushort curKey = (ushort)panelName;
            if (!_curShowPanelDic.ContainsKey(curKey)) {
                _curShowPanelDic.Add(curKey, panel);
            } else
                _curShowPanelDic[curKey] = panel;
        }

        private void PushUiToStack(BaseUiew panel) {
            // The current top is paused before the new panel enters. Pushing the same panel twice
            // leaves two entries, and each needs its own pop.
            if (_panelStack.Count > 0) {
                BaseUiew topPanel = _panelStack.Peek();
                topPanel.OnPause();
            }
            panel.OnEnter();
            _panelStack.Push(panel);
        }

        private void EnterUiAndExitOther(UIPanelName panelName, BaseUiew panel) {
            // Panels exited here stay in both collections.
            foreach (BaseUiew uiPanel in _curShowPanelDic.Values) {
                if (uiPanel.uiewState != UIState.Hide) {
                    uiPanel.OnExit();
                }
            }
            foreach (BaseUiew uiPanel in _panelStack) {
                if (uiPanel.uiewState != UIState.Hide) {
                    uiPanel.OnExit();
                }
            }

            if (panel.uiewState == UIState.Hide) {
                panel.OnEnter();
            }

            ushort curKey = (ushort)panelName;
            if (!_curShowPanelDic.ContainsKey(curKey)) {
                _curShowPanelDic.Add((ushort)panelName, panel);
            } else
                _curShowPanelDic[curKey] = panel;
        }

        private void ClearOther() {
            // Panels cleared here stay in the cache, so the next show reuses the same instances.
            if (_panelStack != null) {
                foreach (BaseUiew uiPanel in _panelStack) {
                    if (uiPanel != null && uiPanel.uiewState != UIState.Hide) {
                        uiPanel.OnExit();
                    }
                }
                _panelStack.Clear();
            }

            if (_curShowPanelDic != null) {
                foreach (KeyValuePair<ushort, BaseUiew> p in _curShowPanelDic) {
                    if (p.Value != null && p.Value.uiewState != UIState.Hide) {
                        p.Value.OnExit();
                    }
                }
                _curShowPanelDic.Clear();
            }
        }
        #endregion

        #region Exit Panel

        private void ExitUIPanel(UIPanelName panelName, BaseUiew panel) {
            // OnExit runs even when the panel is not in the shown map; only a registered panel is
            // removed.
            panel.OnExit();

            if (!_curShowPanelDic.ContainsValue(panel)) {
                return;
            }
            _curShowPanelDic.Remove((ushort)panelName);
        }

        private void PopUIPanel() {
            // An empty stack is left alone. When a single panel is left, it exits and nothing is
            // resumed.
            if (_panelStack.Count >= 2) {
                BaseUiew panel = _panelStack.Pop();
                panel.OnExit();
                // The panel below, paused when this one was pushed, is resumed.
                _panelStack.Peek().OnResume();
            } else if (_panelStack.Count == 1) {
                BaseUiew panel = _panelStack.Pop();
                panel.OnExit();
            }
        }

        private void ExitUiAndEenterOther(UIPanelName panelName, BaseUiew panel) {
            // The named panel exits and leaves the shown map but stays cached.
            panel.OnExit();

            _curShowPanelDic.Remove((ushort)panelName);

            foreach (BaseUiew uiPanel in _curShowPanelDic.Values) {
                if (uiPanel.uiewState == UIState.Hide) {
                }
            }
            foreach (BaseUiew uiPanel in _panelStack) {
                if (uiPanel.uiewState == UIState.Hide) {
                }
            }
        }
        #endregion

        #region Other

        /// <summary>
        /// The cache is checked first, which keeps at most one instance per panel name. A failed
        /// load returns null and caches nothing.
        /// </summary>
        private BaseUiew LoadPanelFromAllPanelCatch(UIPanelName panelName) {
            BaseUiew uiPanel;
            _allPanelDic.TryGetValue((ushort)panelName, out uiPanel);
            if (uiPanel == null) {
                uiPanel = LoadPanel(panelName);
            }
            return uiPanel;
        }

        /// <summary>
        /// Needs StartUi first, since _panelPathDic is null until ParseUIPanelNameJson runs. The
        /// prefab's root must carry a BaseUiew component for the returned panel to be usable.
        /// </summary>
        private BaseUiew LoadPanel(UIPanelName panelName) {
            string path;
            // A name missing from the panel config loads nothing.
            if (!_panelPathDic.TryGetValue(panelName, out path)) {
                return null;
            }
            var prefab = Resources.Load<GameObject>(path);
            if (!prefab) {
                return null;
            }
            BaseUiew uiPanel = GameObject.Instantiate(prefab).GetComponent<BaseUiew>();
            // Marked hidden, as SpawnUIPanel does, so the first show enters it.
            uiPanel.uiewState = UIState.Hide;
            // The instance is cached under the requested name, not under the name in its own
            // uiewType.
            _allPanelDic[(ushort)panelName] = uiPanel;
            return uiPanel;
        }
        #endregion
        #region Load2Editor

        /// <summary>
        /// Rebuilt from scratch on each call; when the config lists a name twice, its last path
        /// wins.
        /// </summary>
        private void ParseUIPanelNameJson() {
            _panelPathDic = new Dictionary<UIPanelName, string>();
            var config = Resources.Load<TextAsset>(SysDefine.SYS_PATH_UIPANEL_CONFIG);
            var panelNames = JsonUtility.FromJson<UIPanelNameJson>(config.text);
            foreach (var info in panelNames.InfoList) {
                _panelPathDic[info.PanelName] = info.Path;
            }
        }
        #endregion

        /// <summary>
        /// Decides per panel what survives a scene load. Destroy exits, uncaches and destroys the
        /// panel. Deactive exits a displayed panel and drops it from the shown map but keeps it
        /// cached. Active leaves it as it is. The panel stack is not touched in any case.
        /// </summary>
        public void OnScenesLoaded(BaseUiew panel) {
            switch (panel.uiewType.ObjectOnLoadType) {
                case ObjectOnLoadType.Destroy:
                    panel.OnExit();
                    RemovePanelFromAllCatch(panel);
                    UnityEngine.Object.Destroy(panel.gameObject);
                    break;
                case ObjectOnLoadType.Deactive:
                    if (panel.uiewState == UIState.Hide) {
                        return;
                    }
                    RemovePanelFromCurShowDic(panel);
                    panel.OnExit();
                    break;
                case ObjectOnLoadType.Active:
                break;
            }
        }

        private void RemovePanelFromAllCatch(BaseUiew panel) {
            RemovePanelFromCurShowDic(panel);

            // The entry is found by the name in the panel's own uiewType, so that name has to
            // match the one the panel was loaded under.
            if (_allPanelDic.ContainsValue(panel) && _allPanelDic.ContainsKey((ushort)panel.uiewType.UiPanelName))
            {
                _allPanelDic.Remove((ushort)panel.uiewType.UiPanelName);
            }
        }

        private void RemovePanelFromCurShowDic(BaseUiew panel) {
            if (_curShowPanelDic.ContainsKey((ushort)panel.uiewType.UiPanelName)) {
                _curShowPanelDic.Remove((ushort)panel.uiewType.UiPanelName);
            }
        }

        private void InitRootCanvasLoading() {
        }

        /// <summary>
        /// Must run before any by-name panel is loaded, because it builds the path map that
        /// LoadPanel reads.
        /// </summary>
        public void StartUi() {
            ParseUIPanelNameJson();
            InitRootCanvasLoading();
        }

        /// <summary>
        /// Sorts nulls last and the rest by canvas sortingOrder, highest first: orders 0, 10 and 5
        /// sort to 10, 5, 0. List.Sort is not stable, so UIs with equal order may swap places
        /// between sorts.
        /// </summary>
        public class UIComparer : IComparer<BaseUiew> {
            public int Compare(BaseUiew x, BaseUiew y) {
                bool xNull = x == null; bool yNull = y == null;
                if (xNull && yNull)
                    return 0;
                if (xNull)
                    return 1;
                if (yNull)
                    return -1;
                if (!x.canvas) {
                    Debug.LogError("canvas not found:" + x);
                }
                if (!y.canvas) {
                    Debug.LogError("canvas not found:" + y);
                }
                int xOrder = x.canvas.sortingOrder;
                int yOrder = y.canvas.sortingOrder;
                if (xOrder > yOrder) {
                    return -1;
                } else if (yOrder > xOrder) {
                    return 1;
                } else if (xOrder == yOrder) {
                    return 0;
                }

                return 0;
            }
        }
    }
}
