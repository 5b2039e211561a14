/*
 * Base for lazily loaded tabs. The first enable calls LoadTab, a later enable calls RefreshTab,
 * and disabling calls UnloadTab.
 */
using UnityEngine;

public abstract class Tab {
    public abstract void LoadTab();
    public abstract void UnloadTab();
    public abstract void RefreshTab();

    protected UIController uiController = new UIController(true);
    private bool isLoaded = false;

    protected int tabID;
    protected GameObject tabGO = null;

    protected Tab() {
    }

    private bool _bEnable = false;
    public bool bEnable {
        set {
            // Only a false-to-true change reaches LoadTab or RefreshTab; isLoaded stays set after
            // unloading, so LoadTab runs once per instance.
            if (value && _bEnable != value) {
                if (!isLoaded) {
                    isLoaded = true;
                    LoadTab();
                } else {
                    RefreshTab();
                }
            } else {
                UnloadTab();
            }

            _bEnable = value;
        }
        get {
            return _bEnable;           
        }
    }
}
