/*
 * Supplies fixed merge-plan data in place of server data: Init ignores hashObj, builds hard-coded
 * groups whose start times are offsets from the current unixtime, fills mergeGroupList and raises
 * OnLoad. UpdateSourceWorld finds a plan by id, sets its source world locally without a network
 * call and raises OnMergePlanUpdate with that plan. Because start times are computed at Init, the
 * countdowns depend on when Init runs.
 */
namespace fortress.WorldMerge
{
    public class MockWorldMergeData : WorldMergeData
    {
        /// <summary>
        /// hashObj is never read; every value comes from the literals below.
        /// </summary>
        public override void Init(HashObject hashObj)
        {
            // sourceWorld is not set on any group, so the list item shows its placeholder text
            // until UpdateSourceWorld picks a source.
            MergeWorldGroup group1 = new MergeWorldGroup();
            group1.planId = 0;
            // The start time is an offset from now, so the countdown begins positive and group1
            // starts before group2.
            group1.mergeStartTime = GameMainCS.unixtime() + 28800;
            // displayName is not set on any world here, so it stays null.
            group1.targetWorld = new WorldAccountInfo() {
                worldId = 100,
                worldName = "world 100",
                level = 38,
                might = 3000,
                cityCount = 1,
                allianceName = "an alliance name world 2",
            };

            // The source worlds here are the choices that UpdateSourceWorld can select by worldId
            // for this plan.
            group1.sourceWorldList = new WorldAccountInfo[] {
                new WorldAccountInfo() {
                    worldId = 1,
                    worldName = "world 1",
                    level = 38,
                    might = 3000,
                    cityCount = 2,
                    allianceName = "an alliance name world 2",
                },
                new WorldAccountInfo() {
                    worldId = 2,
                    worldName = "world 2",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                }
            };

            MergeWorldGroup group2 = new MergeWorldGroup();
            group2.planId = 1;
            // group2 uses a larger offset than group1, so its countdown runs longer.
            group2.mergeStartTime = GameMainCS.unixtime() + 32400;
            group2.targetWorld = new WorldAccountInfo() {
                worldId = 200,
                worldName = "world 200",
                level = 38,
                might = 3000,
                cityCount = 1,
                allianceName = "an alliance name world 2",
            };
            // Ten source worlds with ids 50 to 59 give this plan a much longer candidate list than
            // the two-world plan.
            group2.sourceWorldList = new WorldAccountInfo[] {
                new WorldAccountInfo() {
                    worldId = 50,
                    worldName = "world 50",
                    level = 38,
                    might = 3000,
                    cityCount = 2,
                    allianceName = "an alliance name world 2",
                },
                new WorldAccountInfo() {
                    worldId = 51,
                    worldName = "world 51",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 52,
                    worldName = "world 52",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 53,
                    worldName = "world 53",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 54,
                    worldName = "world 54",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 55,
                    worldName = "world 55",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 56,
                    worldName = "world 56",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 57,
                    worldName = "world 57",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 58,
                    worldName = "world 58",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 59,
                    worldName = "world 59",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                }
            };

            MergeWorldGroup group3 = new MergeWorldGroup();
            group3.planId = 2;
            group3.mergeStartTime = GameMainCS.unixtime() + 32400;
            group3.targetWorld = new WorldAccountInfo() {
                worldId = 300,
                worldName = "world 300",
                level = 38,
                might = 3000,
                cityCount = 1,
                allianceName = "an alliance name world 2",
            };
            group3.sourceWorldList = new WorldAccountInfo[] {
                new WorldAccountInfo() {
                    worldId = 70,
                    worldName = "world 70",
                    level = 38,
                    might = 3000,
                    cityCount = 2,
                    allianceName = "an alliance name world 2",
                },
                new WorldAccountInfo() {
                    worldId = 71,
                    worldName = "world 71",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 72,
                    worldName = "world 72",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                }
            };

            MergeWorldGroup group4 = new MergeWorldGroup();
            group4.planId = 3;
            group4.mergeStartTime = GameMainCS.unixtime() + 36000;
            group4.targetWorld = new WorldAccountInfo() {
                worldId = 400,
                worldName = "world 400",
                level = 38,
                might = 3000,
                cityCount = 1,
                allianceName = "an alliance name world 2",
            };
            group4.sourceWorldList = new WorldAccountInfo[] {
                new WorldAccountInfo() {
                    worldId = 80,
                    worldName = "world 80",
                    level = 38,
                    might = 3000,
                    cityCount = 2,
                    allianceName = "an alliance name world 2",
                },
                new WorldAccountInfo() {
                    worldId = 81,
                    worldName = "world 81",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 82,
                    worldName = "world 82",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                },
                new WorldAccountInfo() {
                    worldId = 83,
                    worldName = "world 83",
                    level = 38,
                    might = 4000,
                    cityCount = 5,
                    allianceName = ""
                }
            };

            // Clearing first keeps a repeated Init from duplicating plans in the shared list.
            mergeGroupList.Clear();
            mergeGroupList.Add(group1);
            mergeGroupList.Add(group2);

            // OnLoad is raised only after the list is filled, so a listener sees the complete set
            // of plans.
            if (OnLoad != null)
            {
                OnLoad();
            }
        }

        /// <summary>
        /// The plan is matched by planId alone; targetWorldId takes no part in the lookup.
        /// </summary>
        public override void UpdateSourceWorld(int planId, int targetWorldId, int sourceWorldId)
        {
            foreach (MergeWorldGroup planInfo in mergeGroupList)
            {
                if (planInfo.planId == planId)
                {
                    // If sourceWorldId is not in this plan's list, the source stays unchanged, but
                    // OnMergePlanUpdate is still raised below.
                    planInfo.UpdateSourceWorld(sourceWorldId);

                    if (OnMergePlanUpdate != null)
                    {
                        OnMergePlanUpdate(planInfo);
                    }

                    // Only the first plan with a matching id is updated.
                    break;
                }
            }
        }
    }
}
