/*
 * Shows the jewel-combine tab's content only when the gear controller reports jewels as unlocked.
 * Otherwise a locked prompt is filled with building requirements delivered to a callback. On tab
 * index 2, a true result from CheckIsJewelUnlocked hides the prompt, calls Init and activates
 * clonedObject. The callback makes the prompt visible and formats its text. Any other index
 * unloads the content, and Draw paints the prompt before the base container.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class JewelCombineTab : NGUIContainer, IEventHandler
{
    [SerializeField]
    Label lockedPrompt = null;

    public virtual void OnMenuTabChanged(int index)
    {
        switch (index)
        {
            case 2:
            {
                // The controller decides whether and when this lambda runs; only the returned bool
                // decides whether the tab content is shown.
                if (ServiceLocator.GetGearSysController().CheckIsJewelUnlocked(null, new DelegateCallable((Action<IEnumerable>)((resultDatas) => {
                    this.lockedPrompt.SetVisible(true);

                    if (resultDatas != null)
                    {
                        UnityScript.Lang.Array infos = new UnityScript.Lang.Array();

                        foreach (SystemCfgCondition item in resultDatas)
                        {
                            // Only building conditions count, each pushing a value then a name, so
                            // two such conditions fill exactly the four format slots.
                            if (fortress.Global.INT32(item.type) == (int)SystemCfgCondition.ConditionDataType.Building)
                            {
                                int key = fortress.Global.INT32(item.key);
                                int val = fortress.Global.INT32(item.val);
                                // Key 5, for example, looks up "buildingName.b5".
                                string name = fortress.Data.getArString("buildingName." + "b" + key);
                                infos.Push(val);
                                infos.Push(name);
                            }
                        }

                        // Fewer than four entries are filled with empty strings, since the Format
                        // below indexes infos[0] through infos[3].
                        if (infos.Count != 4)
                        {
                            // More than four entries are only logged; Format ignores the extras.
                            fortress.Global.Log("Not match the Gear.BlacksmithUnlockDesc paramters!!!");
                            while (infos.Count < 4) infos.Push("");
                        }

                        var desc = string.Format(fortress.Data.getArString("Gear.BlacksmithUnlockDesc"), infos[0], infos[1], infos[2], infos[3]);
                        this.lockedPrompt.txt = desc;
                    }
                }))))
                {
                    this.lockedPrompt.SetVisible(false);
                    Init();
                    if (clonedObject != null) clonedObject.SetActive(true);
                    break;
                }
                break;
            }
            default:
            {
                // Every tab other than index 2 releases this tab's loaded content.
                UnloadObject(); break;
            }
        }
    }

	public override int Draw()
	{
		// Returns -1 without drawing the prompt or base content.
		if(!visible || !IsPaint()) 
		{
			return -1;
		}
		
		if(lockedPrompt && lockedPrompt.isVisible())
			lockedPrompt.Draw();
		
		return base.Draw();	
	}
}
