/*
 * Stacks child UI objects vertically. Assigning dataProvider clears the children and clones the
 * ListItem template passed to Init once per array entry. Each clone gets its row data and
 * itemDelegate. reLayout then sets the y offsets and, when autoHeight is on, the box height.
 */
using UnityEngine;

[System.Serializable]
public class VBox : ComposedUIObj
{
	//组件之间的垂直距离
    public int vGap;
	//自动调整高度，根据组件数量
    public bool autoHeight = true;

    public IEventHandler itemDelegate;

    protected ListItem itemClass;

    //数据源
    protected UnityScript.Lang.Array dp;

    protected int pH;

    public virtual void Init(ListItem item) 
    {
        this.itemClass = item;
  	}

    public virtual object dataProvider
    {
        set
        {
            // Keeps the array so updateItemData can later push new row data into the existing
            // items by index without recreating them.
            dp = value as UnityScript.Lang.Array;
            clearUIObject();
            foreach (System.Object rowData in (value as UnityScript.Lang.Array))
            {
                ListItem item = (ListItem)Object.Instantiate(itemClass);
                item.Init();
                this.addUIObject(item);
                item.SetRowData(rowData);
                item.handlerDelegate = itemDelegate;
            }
            reLayout();
        }
    }
    public virtual void updateItemData()
    {
        if (dp == null) return;
        ListItem item = null;
        for (int i = 0; i < dp.length; i++)
        {
            item = (newComponent[i] as ListItem);
            if (item) item.SetRowData(dp[i]);
        }
    }
    public virtual void reLayout() {
        UIObject uio = null;
        pH = 0;
        
        // Components from the component array are placed first, then added ones below them. For
        // example, two children 30 high with vGap 5 get y 0 and 35, leaving pH at 70, trailing gap
        // included.
        for (int i = 0; i < component.Length; i++)
        {
            uio = component[i];
            uio.rect.y = pH;
            pH += (int)(uio.rect.height);
            pH += vGap;
        }
        for (int i = 0; i < newComponent.length; i++)
        {
            uio = (newComponent[i] as UIObject);
            uio.rect.y = pH;
            pH += (int)(uio.rect.height);
            pH += vGap;
        }
        if (autoHeight) rect.height = pH;
	}
}
