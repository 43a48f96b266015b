/// <summary>
/// Holds static values shared by lake town code: an ordered range of scale factors, a .unity3d file
/// name, four boat slot ids and a slot type enum.
/// </summary>
public class LakeTownConstant
{
    /// <summary>
    /// Scale factors rise from 2.281818 to 5.2. The default, 3.6, lies between MIN and MAX.
    /// </summary>
    public static float MIN_MIN_SCALE_FACTOR		= 2.281818f;
    public static float MIN_SCALE_FACTOR            = 3.1f;
    public static float DEFAULT_SCALE_FACTOR        = 3.6f;
    public static float MAX_SCALE_FACTOR            = 4.4f;
    public static float MAX_MAX_SCALE_FACTOR        = 5.2f;
    public static string AB_NAME                    = "LakeTown.unity3d";

	// Lake Town related
	public static int BOAT_SLOT_1				    = 201;
	/// <summary>
	/// Boat slot ids run consecutively from 201 to 204.
	/// </summary>
	public static int BOAT_SLOT_2				    = 202;
	public static int BOAT_SLOT_3				    = 203;
	public static int BOAT_SLOT_4				    = 204;

    public enum SlotType
    {
        CITY                                        = 0,
        /// <summary>
        /// REGULAR has the same value as CITY, so the two compare equal and a switch cannot have
        /// separate cases for both.
        /// </summary>
        REGULAR                                     = CITY,

        FIELD                                       = 1,
        WATER                                       = 2
    }
}
