/*
 * Renders a building's level badge: the level as two digit sprites, an optional star sprite and a
 * race-specific shield, each set by sending SetSprite to a child object without requiring a
 * receiver. SetLevel only stores values, and UpdateSprites, also run once in Start, applies them.
 * SetLight repaints only the shield.
 */
using UnityEngine;

public class BuildingLevel : MonoBehaviour
{
    private bool highLight;
    private int level;
    private int raceId = 1;
    private int stars;

    public GameObject h;
    public GameObject l;
    public GameObject star;
    public GameObject shield;

    void Awake ()
	{
		name = "level";
	}

	void Start ()
	{
		UpdateSprites ();
	}

	public void SetLevel (int level, int stars, int rId)
	{
		this.level = level;
		this.stars = stars;
		this.raceId = rId;
	}

	public void UpdateSprites ()
	{
		// Splits the level into digits: 27 sends "lv7" to l and "lv2" to h, while 5 gives hv 0, so
		// h is hidden and l moves to x 0.
		int hv = level / 10;
		int lv = level % 10;
		this.l.SendMessage("SetSprite", "lv"+lv, SendMessageOptions.DontRequireReceiver); 
		this.h.SendMessage("SetSprite", "lv"+hv, SendMessageOptions.DontRequireReceiver); 
		if (hv > 0) {
			l.transform.localPosition = new Vector3 (0.06875069f, l.transform.localPosition.y,
				l.transform.localPosition.z);
			h.gameObject.SetActive (true);
		} else {
			l.transform.localPosition = new Vector3 (.0f, l.transform.localPosition.y,
				l.transform.localPosition.z);
			h.gameObject.SetActive (false);
		}

		if (stars > 0) {
			star.gameObject.SetActive (true);
			star.SendMessage("SetSprite", "Star" + stars, SendMessageOptions.DontRequireReceiver); 
		} else {
			star.gameObject.SetActive (false );
		}
		shield.SendMessage("SetSprite",shieldBackground(), SendMessageOptions.DontRequireReceiver); 
	}

	public void SetLight(bool l){		
		highLight = l;
		shield.SendMessage("SetSprite",shieldBackground(), SendMessageOptions.DontRequireReceiver);
	}
	
	private string shieldBackground(){
		if (highLight) {
			return string.Format ("Shield_light_{0}",raceId);
		} else {
			return string.Format ("Shield_{0}",raceId);
		}
	}
}
