/*
 * Switches a row of NGUI tabs between focused and unfocused looks. FocusTab walks every TabSwitch.
 * The one whose tabID matches gets the sprite, y position and font size from onTabData, and the
 * rest get the values from offTabData. Each tab then fires its on or off callback. Callbacks are
 * attached per tab through RegisterOnOffCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITab : MonoBehaviour {
    [Serializable]
    public class TabSwitch
    {
		[NonSerialized]
		public bool bEnable = false;
		
		[NonSerialized]
        public string onTabName = null;
		[NonSerialized]
        public string offTabName = null;
        
        public int tabID;
        
        public Vector3 onPosition;
        public Vector3 offPosition;
        
        public UISprite tabSprite;
        public UILabel tabLabel;
        
        public GameObject tab;
        public GameObject tabButton;
		
		public TabEvent onEvent;
		public TabEvent offEvent;
    }
    
    [Serializable]
    public class TabDeltaData
    {
        public string spriteName;
        
        public float yPos;
        public int fontSize;
    }
    public delegate void TabEvent();
    
    [SerializeField]
    private List<TabSwitch> tabs; 
    
    [SerializeField]
    private TabDeltaData onTabData = new TabDeltaData();
    [SerializeField]
    private TabDeltaData offTabData = new TabDeltaData();

    int focusingTabID;
    
    void Start () {
    
	}
    
    void Update () {
        
    }
    
    public void FocusTab(int tabID) {
        // With tabs of IDs 0, 1 and 2, FocusTab(1) styles tab 1 as on and fires its onEvent, and
        // fires offEvent on tabs 0 and 2 even if they were already off.
        foreach(TabSwitch tab in tabs) {
            if(tab.tabID == tabID) {
                focusingTabID = tabID;
                
                tab.tabSprite.spriteName = onTabData.spriteName;
                
                // Only y is replaced; the button keeps its current x and z, and the focused label
                // is also shifted 6 units down.
                tab.onPosition = tab.tabButton.transform.localPosition;
                tab.onPosition.y = onTabData.yPos;
                tab.tabButton.transform.localPosition = tab.onPosition;
                
                tab.tabLabel.fontSize = onTabData.fontSize;
                tab.tabLabel.transform.localPosition = new Vector3(0,-6,0);

				if(tab.onEvent != null)
					tab.onEvent();
            }
            else {
                tab.tabSprite.spriteName = offTabData.spriteName;
                
                tab.offPosition = tab.tabButton.transform.localPosition;
                tab.offPosition.y = offTabData.yPos;
                tab.tabButton.transform.localPosition = tab.offPosition;
                
                tab.tabLabel.fontSize = offTabData.fontSize;
                tab.tabLabel.transform.localPosition = new Vector3(0,0,0);
				
				if(tab.offEvent != null)
					tab.offEvent();
            }
        }
    }
    
	public void RegisterOnOffCallback(int tabID, TabEvent onCallback, TabEvent offCallback) {
        // Treats tabID as a position in the list, while FocusTab matches the tabID field; a null
        // callback leaves the existing one in place.
        if(tabs.Count <= tabID || tabs[tabID] == null)  return;
		
		if(onCallback != null)
			tabs[tabID].onEvent = onCallback;
			
		if(offCallback != null)
			tabs[tabID].offEvent = offCallback;
	}
	
	public void OnTab() {
        
    }
    
    public void OffTab() {
        
    }
    
    public void DisableButton(int tabID) {
        foreach(TabSwitch tab in tabs) {
            if(tab.tabID == tabID) {
                tab.tabButton.SetActive(false);
            }
        }
    }
    
}
