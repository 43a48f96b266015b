/*
 * Lets a debug caller pick one of five alliance-war phases and feeds the alliance-war controller a
 * hand-built seed that mimics data for that phase. SetState only records the requested phase.
 * Update polls it each frame through QueryState, which compares it with the last phase acted on
 * and, on a change, calls DebugSetState once. DebugSetState builds a nested HashObject with the
 * same three top-level sections for every phase, varying mostly the timestamps, which are offsets
 * from one unixtime reading, and passes it to the AllianceWarController singleton through
 * DebugUpdateSeed. Because the push happens on a later frame, several SetState calls within one
 * frame collapse to the last one.
 */
using fortress.Controllers.AllianceWar;
using UnityEngine;

/// <summary>
/// Singleton component; Update only runs while an instance is enabled in the scene, so a phase set
/// with SetState is not pushed until such an instance ticks.
/// </summary>
public class AllianceWar_InGameDebug : SingletonMonoBehaviour<AllianceWar_InGameDebug>
{
    /// <summary>
    /// Phase most recently requested through SetState. It starts as Invalid, so nothing is pushed
    /// until a caller picks a different phase.
    /// </summary>
    State state = State.Invalid;    
    /// <summary>
    /// Last phase handed to DebugSetState. Because it starts equal to state, the first frames see
    /// no change. QueryState keeps the two equal after each push, so a phase is built and pushed
    /// once per change rather than every frame.
    /// </summary>
    State oldState = State.Invalid;

    //external func
    public void SetState(State st)
    {
        // Only records the phase; the seed is built later from Update. Setting the phase that is
        // already applied triggers nothing, so timestamps are not refreshed by repeating the call;
        // switching to another phase and back does rebuild them.
        this.state = st;
    }
    /// <summary>
    /// Unity calls this every frame. Unless the phase changed, the only cost is one enum
    /// comparison.
    /// </summary>
    private void Update()
    {
        // Polling here keeps the seed build on the main frame loop instead of inside whoever calls
        // SetState.
        QueryState();
    }
    public enum State
    {
        /// <summary>
        /// Invalid is the idle starting value and has no case of its own in DebugSetState.
        /// Selecting it after another phase therefore pushes an empty seed.
        /// </summary>
        AlliWarNotice, AlliWarSiegeNotStart, AlliWarSieging, AlliWarSiegeReaching, AlliWarReward, Invalid
    }    

    /// <summary>
    /// Change detector between SetState and DebugSetState. A phase set and then reset to the
    /// previous value within one frame is never seen as a change.
    /// </summary>
    private void QueryState()
    {
        if (state != oldState)
        {
            // oldState is updated before the build. If DebugSetState or the controller throws, the
            // same phase is not retried on every following frame.
            oldState = state;
            DebugSetState(state);
        }
    }

    //Debug func
    private void DebugSetState(State state)
    {
        // Every timestamp in the seed is an offset from this single reading. The phases therefore
        // differ in where the current time falls among the timestamps, not in fixed absolute
        // values.
        var unixTs = fortress.GameMainCS.unixtime();
        // A fresh tree is made on each call, so nothing from a previously pushed phase carries
        // over into the new seed.
        HashObject seed = new HashObject();
        switch (state)
        {
            case State.AlliWarNotice:  // 联盟战预告期间
                
                // With the current time at 5000, this phase gives notifyTime 4000, startTime 5010,
                // endTime 6000 and rewardEndTime 6030. The current time thus lies after the notice
                // and ten seconds before the war starts.
                seed["awVehicleInfo"] = new HashObject();
                
                    // aVehicleInfo and pVehicleInfo get the same num 4, base 5 and nextUT of now
                    // plus 100 in every phase. Only pVehicleInfo also receives cost and, further
                    // down, warOpen.
                    seed["awVehicleInfo"]["aVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));

                    seed["awVehicleInfo"]["pVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("cost", new HashObject(50));

                // allianceWar is created here, but its warInfo and conf children are filled only
                // after the warOpen line below.
                seed["allianceWar"] = new HashObject();

                    // warOpen is stored under awVehicleInfo's pVehicleInfo, next to cost.
                    // allianceWar itself only receives warInfo and conf. The same placement
                    // repeats in every case.
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("warOpen", new HashObject(true));

                    seed["allianceWar"]["warInfo"] = new HashObject();
                    seed["allianceWar"]["warInfo"].Add("startTime", new HashObject(unixTs + 10));
                    seed["allianceWar"]["warInfo"].Add("endTime", new HashObject(unixTs + 1000));
                    seed["allianceWar"]["warInfo"].Add("rewardEndTime", new HashObject(unixTs + 1030));
                    seed["allianceWar"]["warInfo"].Add("notifyTime", new HashObject(unixTs - 1000));

                    // Both conf values are identical in all five phases.
                    seed["allianceWar"]["conf"] = new HashObject();
                    seed["allianceWar"]["conf"].Add("maxPerTroopCnt", new HashObject(5000));
                    seed["allianceWar"]["conf"].Add("underAttk", new HashObject(true));
                
                // Siege section: start and target coordinates, the siege window timestamps,
                // marchedEtaTS, a siegeSlot value, and a detail map keyed by a string index.
                seed["awarSiegeInfo"] = new HashObject();
                
                    seed["awarSiegeInfo"]["basic"] = new HashObject();
                    seed["awarSiegeInfo"]["basic"].Add("fromXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("fromYCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toYCoord", new HashObject(1000));
                    // Here the siege window opens 100 after the current time and closes at plus
                    // 1000, while marchedEtaTS sits at plus 10000, well after the window ends.
                    seed["awarSiegeInfo"]["basic"].Add("siegeBeginTS", new HashObject(unixTs + 100));
                    seed["awarSiegeInfo"]["basic"].Add("siegeEndTS", new HashObject(unixTs + 1000));
                    seed["awarSiegeInfo"]["basic"].Add("marchedEtaTS", new HashObject(unixTs + 10000));
                    seed["awarSiegeInfo"]["basic"].Add("siegeSlot", new HashObject(7));

                    seed["awarSiegeInfo"]["detail"] = new HashObject();
                    // Key "0" is added and then assigned a new empty HashObject on the next line.
                    // The fields that follow are filled on that second object.
                    seed["awarSiegeInfo"]["detail"].Add("0", new HashObject());
                    seed["awarSiegeInfo"]["detail"]["0"] = new HashObject();
                    // A single sample troop entry under index "0". The same field values are used
                    // in every phase.
                    seed["awarSiegeInfo"]["detail"]["0"].Add("playerName", new HashObject("testPlayer"));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromPlayerId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightName", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightStar", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightLevel", new HashObject(10));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityId", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityOrder", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromRace", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("unitCount", new HashObject(1000));
                
                break;
            // Differs from the notice phase only in warInfo's startTime and endTime. The vehicle,
            // conf and siege sections keep the same values.
            case State.AlliWarSiegeNotStart:   // 联盟战开始，等待集结期间
               
                seed["awVehicleInfo"] = new HashObject();
                
                    seed["awVehicleInfo"]["aVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));

                    seed["awVehicleInfo"]["pVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("cost", new HashObject(50));

                seed["allianceWar"] = new HashObject();

                    seed["awVehicleInfo"]["pVehicleInfo"].Add("warOpen", new HashObject(true));

                    seed["allianceWar"]["warInfo"] = new HashObject();
                    // With the current time at 5000, the war started at 4900 and ends at 8333. The
                    // siege window still opens later, at 5100.
                    seed["allianceWar"]["warInfo"].Add("startTime", new HashObject(unixTs - 100));
                    seed["allianceWar"]["warInfo"].Add("endTime", new HashObject(unixTs + 3333));
                    seed["allianceWar"]["warInfo"].Add("rewardEndTime", new HashObject(unixTs + 1030));
                    seed["allianceWar"]["warInfo"].Add("notifyTime", new HashObject(unixTs - 1000));

                    seed["allianceWar"]["conf"] = new HashObject();
                    seed["allianceWar"]["conf"].Add("maxPerTroopCnt", new HashObject(5000));
                    seed["allianceWar"]["conf"].Add("underAttk", new HashObject(true));
                
                seed["awarSiegeInfo"] = new HashObject();
                
                    seed["awarSiegeInfo"]["basic"] = new HashObject();
                    seed["awarSiegeInfo"]["basic"].Add("fromXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("fromYCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toYCoord", new HashObject(1000));
                    seed["awarSiegeInfo"]["basic"].Add("siegeBeginTS", new HashObject(unixTs + 100));
                    seed["awarSiegeInfo"]["basic"].Add("siegeEndTS", new HashObject(unixTs + 1000));
                    seed["awarSiegeInfo"]["basic"].Add("marchedEtaTS", new HashObject(unixTs + 10000));
                    seed["awarSiegeInfo"]["basic"].Add("siegeSlot", new HashObject(7));

                    seed["awarSiegeInfo"]["detail"] = new HashObject();
                    seed["awarSiegeInfo"]["detail"].Add("0", new HashObject());
                    seed["awarSiegeInfo"]["detail"]["0"] = new HashObject();
                    seed["awarSiegeInfo"]["detail"]["0"].Add("playerName", new HashObject("testPlayer"));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromPlayerId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightName", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightStar", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightLevel", new HashObject(10));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityId", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityOrder", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromRace", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("unitCount", new HashObject(1000));

                break;
            case State.AlliWarSieging:  // 联盟战进行中，军队已出发，正在行军中，未到达集合城市
                // Marching phase: the war times match the notice window again, but the siege
                // section moves into its open window.
                seed["awVehicleInfo"] = new HashObject();
                
                    seed["awVehicleInfo"]["aVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));

                    seed["awVehicleInfo"]["pVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("cost", new HashObject(50));

                seed["allianceWar"] = new HashObject();

                    seed["awVehicleInfo"]["pVehicleInfo"].Add("warOpen", new HashObject(true));

                    seed["allianceWar"]["warInfo"] = new HashObject();
                    seed["allianceWar"]["warInfo"].Add("startTime", new HashObject(unixTs - 100));
                    // endTime returns to plus 1000. Apart from that, warInfo matches the waiting
                    // phase.
                    seed["allianceWar"]["warInfo"].Add("endTime", new HashObject(unixTs + 1000));
                    seed["allianceWar"]["warInfo"].Add("rewardEndTime", new HashObject(unixTs + 1030));
                    seed["allianceWar"]["warInfo"].Add("notifyTime", new HashObject(unixTs - 1000));

                    seed["allianceWar"]["conf"] = new HashObject();
                    seed["allianceWar"]["conf"].Add("maxPerTroopCnt", new HashObject(5000));
                    seed["allianceWar"]["conf"].Add("underAttk", new HashObject(true));

                seed["awarSiegeInfo"] = new HashObject();
                
                    seed["awarSiegeInfo"]["basic"] = new HashObject();
                    seed["awarSiegeInfo"]["basic"].Add("fromXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("fromYCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toYCoord", new HashObject(1000));
                    // With the current time at 5000, the siege window began at 4900 and ends at
                    // 7044. marchedEtaTS is 9050, so arrival is still in the future. siegeSlot
                    // drops from 7 to 2.
                    seed["awarSiegeInfo"]["basic"].Add("siegeBeginTS", new HashObject(unixTs - 100));
                    seed["awarSiegeInfo"]["basic"].Add("siegeEndTS", new HashObject(unixTs + 2044));
                    seed["awarSiegeInfo"]["basic"].Add("marchedEtaTS", new HashObject(unixTs + 4050));
                    seed["awarSiegeInfo"]["basic"].Add("siegeSlot", new HashObject(2));

                    seed["awarSiegeInfo"]["detail"] = new HashObject();
                    seed["awarSiegeInfo"]["detail"].Add("0", new HashObject());
                    seed["awarSiegeInfo"]["detail"]["0"] = new HashObject();
                    seed["awarSiegeInfo"]["detail"]["0"].Add("playerName", new HashObject("testPlayer"));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromPlayerId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightName", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightStar", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightLevel", new HashObject(10));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityId", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityOrder", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromRace", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("unitCount", new HashObject(1000));
                break;
            // Arrival phase: warInfo is copied unchanged from the marching phase, and only the
            // siege timestamps shift.
            case State.AlliWarSiegeReaching:   // 联盟战进行中，军队已到达集合城市
             
                seed["awVehicleInfo"] = new HashObject();
                
                    seed["awVehicleInfo"]["aVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));

                    seed["awVehicleInfo"]["pVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("cost", new HashObject(50));

                seed["allianceWar"] = new HashObject();

                    seed["awVehicleInfo"]["pVehicleInfo"].Add("warOpen", new HashObject(true));

                    seed["allianceWar"]["warInfo"] = new HashObject();
                    seed["allianceWar"]["warInfo"].Add("startTime", new HashObject(unixTs - 100));
                    seed["allianceWar"]["warInfo"].Add("endTime", new HashObject(unixTs + 1000));
                    seed["allianceWar"]["warInfo"].Add("rewardEndTime", new HashObject(unixTs + 1030));
                    seed["allianceWar"]["warInfo"].Add("notifyTime", new HashObject(unixTs - 1000));

                    seed["allianceWar"]["conf"] = new HashObject();
                    seed["allianceWar"]["conf"].Add("maxPerTroopCnt", new HashObject(5000));
                    seed["allianceWar"]["conf"].Add("underAttk", new HashObject(true));

                seed["awarSiegeInfo"] = new HashObject();
                
                    seed["awarSiegeInfo"]["basic"] = new HashObject();
                    seed["awarSiegeInfo"]["basic"].Add("fromXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("fromYCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toYCoord", new HashObject(1000));
                    // With the current time at 5000, the siege window ran from 3800 to 4000 and is
                    // already closed. marchedEtaTS is 5100, only 100 ahead.
                    seed["awarSiegeInfo"]["basic"].Add("siegeBeginTS", new HashObject(unixTs - 1200));
                    seed["awarSiegeInfo"]["basic"].Add("siegeEndTS", new HashObject(unixTs - 1000));
                    seed["awarSiegeInfo"]["basic"].Add("marchedEtaTS", new HashObject(unixTs + 100));
                    seed["awarSiegeInfo"]["basic"].Add("siegeSlot", new HashObject(2));

                    seed["awarSiegeInfo"]["detail"] = new HashObject();
                    seed["awarSiegeInfo"]["detail"].Add("0", new HashObject());
                    seed["awarSiegeInfo"]["detail"]["0"] = new HashObject();
                    seed["awarSiegeInfo"]["detail"]["0"].Add("playerName", new HashObject("testPlayer"));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromPlayerId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightName", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightStar", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightLevel", new HashObject(10));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityId", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityOrder", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromRace", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("unitCount", new HashObject(1000));
                break;
            // Reward phase: the war is placed in the past while the reward window is still open.
            case State.AlliWarReward:  // 联盟战结束，发放奖励
                               
                seed["awVehicleInfo"] = new HashObject();
                
                    seed["awVehicleInfo"]["aVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["aVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));

                    seed["awVehicleInfo"]["pVehicleInfo"] = new HashObject();
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("num", new HashObject(4));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("base", new HashObject(5));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("nextUT", new HashObject(unixTs + 100));
                    seed["awVehicleInfo"]["pVehicleInfo"].Add("cost", new HashObject(50));

                seed["allianceWar"] = new HashObject();

                    seed["awVehicleInfo"]["pVehicleInfo"].Add("warOpen", new HashObject(true));

                    seed["allianceWar"]["warInfo"] = new HashObject();
                    // With the current time at 20000, the war ran from 6700 to 19000 and
                    // rewardEndTime is 21030. The current time therefore sits between the war's
                    // end and the reward deadline.
                    seed["allianceWar"]["warInfo"].Add("startTime", new HashObject(unixTs - 13300));
                    seed["allianceWar"]["warInfo"].Add("endTime", new HashObject(unixTs - 1000));
                    seed["allianceWar"]["warInfo"].Add("rewardEndTime", new HashObject(unixTs + 1030));
                    seed["allianceWar"]["warInfo"].Add("notifyTime", new HashObject(unixTs - 1000));

                    seed["allianceWar"]["conf"] = new HashObject();
                    seed["allianceWar"]["conf"].Add("maxPerTroopCnt", new HashObject(5000));
                    seed["allianceWar"]["conf"].Add("underAttk", new HashObject(true));

                seed["awarSiegeInfo"] = new HashObject();
                
                    // This siege section repeats the notice phase values, with a future window and
                    // siegeSlot 7.
                    seed["awarSiegeInfo"]["basic"] = new HashObject();
                    seed["awarSiegeInfo"]["basic"].Add("fromXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("fromYCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toXCoord", new HashObject(100));
                    seed["awarSiegeInfo"]["basic"].Add("toYCoord", new HashObject(1000));
                    seed["awarSiegeInfo"]["basic"].Add("siegeBeginTS", new HashObject(unixTs + 100));
                    seed["awarSiegeInfo"]["basic"].Add("siegeEndTS", new HashObject(unixTs + 1000));
                    seed["awarSiegeInfo"]["basic"].Add("marchedEtaTS", new HashObject(unixTs + 10000));
                    seed["awarSiegeInfo"]["basic"].Add("siegeSlot", new HashObject(7));

                    seed["awarSiegeInfo"]["detail"] = new HashObject();
                    seed["awarSiegeInfo"]["detail"].Add("0", new HashObject());
                    seed["awarSiegeInfo"]["detail"]["0"] = new HashObject();
                    seed["awarSiegeInfo"]["detail"]["0"].Add("playerName", new HashObject("testPlayer"));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromPlayerId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightId", new HashObject(100));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightName", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightStar", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("knightLevel", new HashObject(10));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityId", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromCityOrder", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("fromRace", new HashObject(2));
                    seed["awarSiegeInfo"]["detail"]["0"].Add("unitCount", new HashObject(1000));
                break;
            // Invalid, or any other value without a case, lands here. Nothing is added, and the
            // empty seed is still passed on below.
            default:
                break;
        }
        // Called for every phase, including the empty default. How the seed is merged or applied
        // is decided by the controller's DebugUpdateSeed.
        SingletonMonoBehaviour<AllianceWarController>.Instance.DebugUpdateSeed(seed);
    }
}
