/*
 * Applies edit mode to each of the first numUIObject rows, which must be PrivateItem objects.
 */
using UnityEngine;

[System.Serializable]
public class PrivateView : ScrollView {
	public virtual void SetEditMode(bool bEdit){
		for(int i=0; i<this.numUIObject; i++){
			(this.newComponent[i] as PrivateItem).SetEditMode(bEdit);
		}
	}
}
