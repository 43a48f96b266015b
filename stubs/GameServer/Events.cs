// Stand-in for the game's server: events and mini-games of the city. The events of the event
// center and the museum's exchanges are set up in the state file by whoever runs the stand-in
// (none by default; their shape is written at each section below); the moon rune, the gamble,
// the memory game, the wheel game, mines and the watchtower keep each player's part with the player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using static GameServer.City;

namespace GameServer {
    public static class Events {
        static readonly Random Dice = new Random();

        public static void SeedParts(JsonObject seed, JsonObject player) {
            long now = Now;
            // Moon rune, phase 1: a timed task; its reward is ready when it ends (MoonDataPhase1).
            seed["moon_runes"] = new JsonObject { ["m1"] = MoonTask(1, now) };
            seed["hasFreePlay"] = "true";
            seed["hasAdvanced"] = 2;
            seed["mineEnergy"] = new JsonObject {
                ["config"] = new JsonObject { ["base"] = 10, ["interval"] = 3600, ["itemId"] = MineEnergyItem, ["cost"] = Arr(10, 20, 40, 80), ["exchange"] = 1 },
                ["data"] = new JsonObject { ["used"] = 0, ["energy"] = 10, ["nextUT"] = 0 },
            };
        }

        /// <summary>The city's god buffs (GodBuffData), all at level 0.</summary>
        public static void FillCity(JsonObject seed, int cid) {
            var buffs = new JsonObject();
            for (int t = 1; t <= 16; t++)
                buffs[t.ToString()] = new JsonObject { ["type"] = t, ["lelvel"] = 0, ["percent"] = 0, ["levelup"] = false };
            Obj(seed, "cityBuff")[cid.ToString()] = buffs;
        }

        // ---- the event center ----
        // state["events"]["<eventId>"] = { eventId, eventType (1 where none), image (the event centre's icon where none),
        //   isCrossWorld (0/1), name, priority, status,
        //   startTime, endTime, rewardEndTime, rewards: { "<rank>": { "<itemId>": count } }, glory: { "<rank>": n },
        //   spendRewards: { "<idx>": { items: { "<itemId>": count }, claims: n } },
        //   scores: { "<tvuid>": score }, prizes: { "<tvuid>": 1 } }
        // The player sees an event's "prize" as the client reads it: 0 none, 1 a prize to claim (the
        // event is over, its reward time is not, and the player's rank has a reward), 2 claimed.

        const int PageSize = 10;

        static JsonObject AllEvents(JsonObject state) => Obj(state, "events");

        static JsonObject EventOf(Request r) =>
            AllEvents(r.State)[r["eid"] ?? ""] as JsonObject ?? throw new Refusal(NoSuchEvent, "no event " + r["eid"]);

        static List<KeyValuePair<string, long>> Ranks(JsonObject e) =>
            Obj(e, "scores").Select(s => new KeyValuePair<string, long>(s.Key, Num(s.Value))).OrderByDescending(s => s.Value).ToList();

        /// <summary>The event as the player sees it: without the others' scores, with the player's rank, score and prize.</summary>
        static JsonObject View(JsonObject e, JsonObject player) {
            var view = (JsonObject)e.DeepClone();
            view["eventType"] ??= 1;
            view["image"] ??= "Event_icon_normal";
            view.Remove("scores");
            view.Remove("prizes");
            string me = Num(player["tvuid"]).ToString();
            var ranks = Ranks(e);
            int rank = ranks.FindIndex(s => s.Key == me) + 1;
            view["rank"] = rank;
            view["score"] = rank > 0 ? ranks[rank - 1].Value : 0;
            view["prize"] = PrizeStatus(e, me, rank);
            view["ineligible"] = rank > 0 ? 0 : 1;
            return view;
        }

        static int PrizeStatus(JsonObject e, string me, int rank) {
            if (Num(e["prizes"]?[me]) == 1) return 2;
            long now = Now;
            bool rewarding = now > Num(e["endTime"]) && now <= Num(e["rewardEndTime"]);
            return rewarding && Prize(e, rank).items != null ? 1 : 0;
        }

        /// <summary>A rank's prize, which the claim gives: its items ({ "<itemId>": count }; null where the rank has none) and its glory.</summary>
        static (JsonObject items, long glory) Prize(JsonObject e, int rank) =>
            (rank > 0 ? e["rewards"]?[rank.ToString()] as JsonObject : null, Num(e["glory"]?[rank.ToString()]));

        /// <summary>A ranking row's prize as the rank award preview reads it: "reward" [{id, num}] and "glory".</summary>
        public static void RowPrize(JsonObject row, JsonObject e, int rank) {
            var (items, glory) = Prize(e, rank);
            row["reward"] = Arr((items ?? new JsonObject()).Select(it => (JsonNode)new JsonObject { ["id"] = int.Parse(it.Key.TrimStart('i')), ["num"] = Num(it.Value) }).ToArray());
            row["glory"] = glory;
        }

        /// <summary>
        /// The page of the event's ranking (rows of rank, as text, tvuid, score, name and the rank's prize), with the
        /// player's own row ("myScore") and when the ranking was made ("lastUpdateTime": now).
        /// </summary>
        static JsonObject RankingPage(JsonObject state, JsonObject e, JsonObject player, int page) {
            var ranks = Ranks(e);
            int pages = Math.Max(1, (ranks.Count + PageSize - 1) / PageSize);
            page = Math.Clamp(page, 1, pages);
            JsonObject players = Players.All(state);
            var rows = ranks.Skip((page - 1) * PageSize).Take(PageSize).Select((sc, i) => {
                int n = (page - 1) * PageSize + i + 1;
                var row = new JsonObject { ["rank"] = n.ToString(), ["tvuid"] = sc.Key, ["score"] = sc.Value, ["name"] = PlayerName(players[sc.Key] as JsonObject) };
                RowPrize(row, e, n);
                return (JsonNode)row;
            });
            string me = Num(player["tvuid"]).ToString();
            int rank = ranks.FindIndex(sc => sc.Key == me) + 1;
            return new JsonObject {
                ["page"] = page, ["total"] = pages, ["ranks"] = Arr(rows.ToArray()), ["lastUpdateTime"] = Now,
                ["myScore"] = new JsonObject { ["rank"] = rank.ToString(), ["name"] = PlayerName(player), ["score"] = rank > 0 ? ranks[rank - 1].Value : 0 },
            };
        }

        static string PlayerName(JsonObject player) =>
            player == null ? "" : Text(player["seed"]?["player"]?["name"]) is string n && n.Length > 0 ? n : Seed.DefaultName(player);

        /// <summary>
        /// The events the seed shows the event center's button by (the client's "geEvent": "events"
        /// and "crossWorldEvents", as the player sees them, and "worldboss", the id of a world boss
        /// event running now, which shows the chrome's world boss button); none where the state has no event.
        /// </summary>
        public static void SetGeEvent(JsonObject state, JsonObject player, JsonObject target) {
            var all = AllEvents(state).Select(e => e.Value as JsonObject).Where(e => e != null).ToList();
            if (all.Count == 0) {
                target.Remove("geEvent");
                return;
            }
            target["geEvent"] = new JsonObject {
                ["events"] = Arr(all.Where(e => Num(e["isCrossWorld"]) != 1).Select(e => (JsonNode)View(e, player)).ToArray()),
                ["crossWorldEvents"] = Arr(all.Where(e => Num(e["isCrossWorld"]) == 1).Select(e => (JsonNode)View(e, player)).ToArray()),
            };
            if (all.FirstOrDefault(e => WorldBossEvents.Is(e) && Num(e["startTime"]) <= Now && Now < Num(e["endTime"])) is JsonObject boss)
                target["geEvent"]["worldboss"] = Num(boss["eventId"]);
        }

        [Php("getEventList")]
        [Php("getCrossWorldList")]
        static JsonObject EventList(Request r) {
            JsonObject player = Players.Require(r);
            bool cross = r.Name == "getCrossWorldList";
            var list = AllEvents(r.State).Select(e => e.Value as JsonObject).Where(e => e != null && (Num(e["isCrossWorld"]) == 1) == cross);
            return new JsonObject { ["events"] = Arr(list.Select(e => (JsonNode)View(e, player)).ToArray()) };
        }

        [Php("getEventDetailInfo")]
        [Php("getCrossWorldDetailInfo")]
        static JsonObject EventDetail(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject e = EventOf(r), view = View(e, player);
            if (WorldBossEvents.Is(e)) WorldBossEvents.Detail(view, e, player, r.State);
            else view["ranking"] = RankingPage(r.State, e, player, 1);
            return new JsonObject { ["event"] = view };
        }

        [Php("getEventPageOfRanking")]
        static JsonObject Ranking(Request r) {
            JsonObject player = Players.Require(r);
            if (WorldBossEvents.Is(EventOf(r))) return new JsonObject { ["ranking"] = WorldBossEvents.Ranking(r.State, EventOf(r), r.Int("page")) };
            return new JsonObject { ["ranking"] = RankingPage(r.State, EventOf(r), player, r.Int("page")) };
        }

        static JsonObject Grant(JsonObject seed, JsonObject items, long times) {
            var rewards = new List<JsonNode>();
            foreach (var i in items ?? new JsonObject()) {
                int id = int.Parse(i.Key.TrimStart('i'));
                AddItem(seed, id, Num(i.Value) * times);
                rewards.Add(new JsonObject { ["itemId"] = id, ["quantity"] = Num(i.Value) * times });
            }
            return Arr(rewards.ToArray());
        }

        /// <summary>The reward of the player's rank, once the event is over and before its reward time ends.</summary>
        [Php("getEventPrize")]
        static JsonObject EventPrize(Request r) {
            JsonObject seed = SeedOf(r), e = EventOf(r);
            string me = Num(r.Player["tvuid"]).ToString();
            long now = Now;
            if (now <= Num(e["endTime"]) || now > Num(e["rewardEndTime"])) throw new Refusal(NotYet, "no prizes now");
            if (Num(e["prizes"]?[me]) == 1) throw new Refusal(AlreadyClaimed, "prize already claimed");
            int rank = Ranks(e).FindIndex(s => s.Key == me) + 1;
            var (items, glory) = Prize(e, rank);
            if (items == null) throw new Refusal(NoSuchEvent, "no prize for the player");
            Obj(e, "prizes")[me] = 1;
            var answer = new JsonObject { ["eventId"] = Text(e["eventId"]), ["prize"] = 2, ["reward"] = Grant(seed, items, 1) };
            // A glory event's rank also gives glory ("glory": { "<rank>": n }), added to the player's might.
            if (glory > 0) {
                Obj(seed, "player")["might"] = Num(seed["player"]?["might"]) + glory;
                answer["glory"] = glory;
            }
            return answer;
        }

        /// <summary>A spend-and-get reward, while its claims last.</summary>
        [Php("spendNGetEventPrize")]
        static JsonObject SpendNGetPrize(Request r) {
            JsonObject seed = SeedOf(r), e = EventOf(r);
            JsonObject reward = e["spendRewards"]?[r.Int("idx").ToString()] as JsonObject ?? throw new Refusal(NoSuchEvent, "no reward " + r["idx"]);
            if (Num(reward["claims"]) <= 0) throw new Refusal(AlreadyClaimed, "no claims left");
            reward["claims"] = Num(reward["claims"]) - 1;
            string me = Num(r.Player["tvuid"]).ToString();
            return new JsonObject { ["eventId"] = Text(e["eventId"]), ["prize"] = PrizeStatus(e, me, Ranks(e).FindIndex(sc => sc.Key == me) + 1), ["reward"] = Grant(seed, reward["items"] as JsonObject, 1) };
        }

        // ---- the museum's exchanges ----
        // state["museum"]["t<towerType>"] = { note, events: [exchange...], artifacts: [exchange...],
        //   categoryOrder: { "c<category>": position }, categoryIcon: { "c<category>": icon } };
        // an exchange = { id, category, pieces: { "<itemId>": needNum }, reward: { "<itemId>": count }, ... };
        // an exchange event (EventEntity) also has { name, endTime, limit, seriesId, seriesPhase,
        // seriesUnlockReq } (a series event is one phase of the events of its seriesId), and each
        // player sees as "changed" how many times the player has exchanged it (player["museumClaims"],
        // by event id; an artifact's by "a" and its id).
        // An exchange with a "limit" is made no more than that many times by a player.
        // An artifact's limit is "limitQuantity", and it sees its count as "changedQuantity".
        // rewardGear: { "<gdsId>": count } gives arms.

        static JsonObject Tower(Request r) => Obj(Obj(r.State, "museum"), "t" + r.Int("tower"));

        [Php("eventDetail")]
        static JsonObject MuseumEvents(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject tower = Tower(r);
            var events = Copy(tower["events"]) ?? new JsonObject();
            foreach (JsonObject e in Entries(events))
                e["changed"] = Num(player["museumClaims"]?[Text(e["id"])]);
            return new JsonObject { ["data"] = new JsonObject { ["events"] = events, ["note"] = Text(tower["note"]) } };
        }

        /// <summary>The exchanges of a list, kept as a JSON array or as an object keyed "a0", "a1"... (the
        /// client reads either as "a0", "a1"...).</summary>
        static IEnumerable<JsonObject> Entries(JsonNode list) =>
            list is JsonArray a ? a.OfType<JsonObject>() : list is JsonObject o ? o.Select(e => e.Value).OfType<JsonObject>() : Enumerable.Empty<JsonObject>();

        [Php("artifactDetail")]
        static JsonObject MuseumArtifacts(Request r) {
            JsonObject player = Players.Require(r);
            JsonObject tower = Tower(r);
            var artifacts = Copy(tower["artifacts"]) ?? new JsonObject();
            foreach (JsonObject e in Entries(artifacts))
                e["changedQuantity"] = Num(player["museumClaims"]?["a" + Text(e["id"])]);
            var data = new JsonObject { ["events"] = artifacts };
            if (tower["categoryOrder"] != null) data["categoryOrder"] = Copy(tower["categoryOrder"]);
            if (tower["categoryIcon"] != null) data["categoryIcon"] = Copy(tower["categoryIcon"]);
            return new JsonObject { ["data"] = data };
        }

        /// <summary>Hands in the exchange's pieces batch times for its reward; picked gear goes instead of gear pieces.</summary>
        [Php("claimEvent")]
        [Php("claimEventWithGear")]
        [Php("claimArtifact")]
        [Php("claimArtifactWithGear")]
        static JsonObject ClaimExchange(Request r) {
            JsonObject seed = SeedOf(r);
            bool artifact = r.Name.StartsWith("claimArtifact");
            string id = r[artifact ? "aid" : "eid"];
            JsonObject exchange = Obj(r.State, "museum").SelectMany(t => Entries(t.Value?[artifact ? "artifacts" : "events"]))
                .FirstOrDefault(e => Text(e["id"]) == id) ?? throw new Refusal(NoSuchEvent, "no exchange " + id);
            bool withGear = r.Name.EndsWith("WithGear");
            long batch = withGear ? 1 : Math.Max(1, r.Int("batch"));
            // An exchange with a limit ("limit", or an artifact's "limitQuantity") makes no more than
            // what is left of it: the answer's batchCount says how many were made.
            JsonObject claims = Obj(r.Player, "museumClaims");
            string claimKey = artifact ? "a" + id : id;
            JsonNode limit = exchange["limit"] ?? exchange["limitQuantity"];
            if (limit != null) {
                long left = Num(limit) - Num(claims[claimKey]);
                if (left <= 0) throw new Refusal(AlreadyClaimed, "exchange " + id + " is used up");
                batch = Math.Min(batch, left);
            }
            var gear = new JsonObject();
            foreach (var piece in Obj(exchange, "pieces")) {
                string picked = r["piece" + piece.Key];
                if (withGear && picked != null) {
                    gear[piece.Key] = Arr(picked.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(g => (JsonNode)g).ToArray());
                    Gear.CheckHandIn(r.Player, int.Parse(piece.Key), KnightsSeed.IdList(picked), Num(piece.Value));
                }
                else if (ItemCount(seed, int.Parse(piece.Key)) < Num(piece.Value) * batch)
                    throw new Refusal(NotEnoughItems, "not enough of item " + piece.Key);
            }
            foreach (var piece in Obj(exchange, "pieces"))
                if (gear[piece.Key] == null)
                    TakeItem(seed, int.Parse(piece.Key), Num(piece.Value) * batch);
                else
                    Gear.HandIn(r.Player, KnightsSeed.IdList(r["piece" + piece.Key]));
            var reward = new JsonObject();
            foreach (var item in Obj(exchange, "reward")) {
                AddItem(seed, int.Parse(item.Key), Num(item.Value) * batch);
                reward[item.Key] = Num(item.Value) * batch;
            }
            claims[claimKey] = Num(claims[claimKey]) + batch;
            // Gear rewards ("rewardGear": {"<gdsId>": count}) are new arms, answered whole.
            var arms = new List<JsonNode>();
            if (exchange["rewardGear"] is JsonObject rewardGear)
                foreach (var item in rewardGear)
                    for (long n = 0; n < Num(item.Value) * batch; n++)
                        arms.Add(Gear.AddArm(r.Player, int.Parse(item.Key)).DeepClone());
            // The picked gear is named back so the client drops it too.
            var answer = new JsonObject { ["reward"] = reward, ["batchCount"] = batch };
            if (arms.Count > 0) answer["rewardGear"] = Arr(arms.ToArray());
            if (gear.Count > 0) answer["consumeGear"] = gear;
            return answer;
        }

        // ---- glory badges ----
        // player["glory"] = { last7DaysIcon, individualIcon, allianceIcon, icons: [...] }, each badge
        // { icon, title, time, type, index, selected }, given by the glory events.

        [Php("getGlorySetting")]
        static JsonObject GlorySetting(Request r) {
            JsonObject seed = SeedOf(r);
            JsonObject glory = Obj(r.Player, "glory");
            if (r["_ac"] == "save") {
                // The three chosen badges, one of each type: the badge whose index is given is the selected one.
                var chosen = new Dictionary<long, string> { [1] = r["last"], [2] = r["individual"], [3] = r["alliance"] };
                foreach (var badge in glory.Where(g => g.Key != "icons").Select(g => g.Value).Concat(Obj(glory, "icons").Select(i => i.Value)).OfType<JsonObject>())
                    badge["selected"] = chosen.TryGetValue(Num(badge["type"]), out string index) && index == Text(badge["index"]);
                seed["gloryIcons"] = new JsonObject { ["last"] = r["last"] ?? "", ["individual"] = r["individual"] ?? "", ["alliance"] = r["alliance"] ?? "" };
            }
            var answer = (JsonObject)glory.DeepClone();
            if (seed["gloryIcons"] != null) answer["gloryIcons"] = Copy(seed["gloryIcons"]);
            return answer;
        }

        // ---- god buffs ----

        /// <summary>Raises the city's buff of the type one level. Its cost in items is in the client's buff table, which the client takes.</summary>
        [Php("exchangeGodBuff")]
        static JsonObject ExchangeGodBuff(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed), lv = r.Int("lv");
            JsonObject buff = seed["cityBuff"]?[cid.ToString()]?[r.Int("type").ToString()] as JsonObject
                ?? throw new Refusal(NoSuchBuilding, "no god buff " + r["type"]);
            if (Num(buff["lelvel"]) != lv - 1) throw new Refusal(BadValue, "the buff is not at level " + (lv - 1));
            buff["lelvel"] = lv;
            buff["levelup"] = false;
            return new JsonObject { ["cityBuff"] = Copy(buff) };
        }

        // ---- moon runes ----

        const int MoonTiers = 5;

        /// <summary>Phase 1's task of the tier: an hour per tier, for tier speed-ups (item 1 to 5).</summary>
        static JsonObject MoonTask(int tier, long now) {
            long seconds = 3600L * tier;
            return new JsonObject {
                ["type"] = 1, ["cTier"] = tier, ["fTiers"] = MoonTiers, ["inProc"] = 1, ["tierId"] = tier, ["taskId"] = tier, ["ptId"] = tier,
                ["timeDur_sec"] = seconds, ["bTS"] = now, ["eTS"] = now + seconds, ["cTS"] = now,
                ["reward"] = Arr(new JsonObject { [tier.ToString()] = 1 }),
            };
        }

        [Php("claimMoonReward")]
        static JsonObject ClaimMoonReward(Request r) {
            JsonObject seed = SeedOf(r);
            JsonObject runes = Obj(seed, "moon_runes");
            long now = Now;
            if (r["_ac"] == "timedReward") {
                JsonObject m1 = runes["m1"] as JsonObject ?? throw new Refusal(NoSuchEvent, "no moon rune");
                if (Num(m1["inProc"]) == 3 || Num(m1["eTS"]) > now || Num(m1["tierId"]) != r.Int("tier"))
                    throw new Refusal(NotYet, "the moon rune is not ready");
                var reward = m1["reward"].DeepClone();
                foreach (var entry in (reward as JsonObject).Select(e => e.Value).OfType<JsonObject>())
                    foreach (var item in entry)
                        AddItem(seed, int.Parse(item.Key), Num(item.Value));
                int tier = (int)Num(m1["cTier"]);
                JsonObject next = tier < MoonTiers ? MoonTask(tier + 1, now) : (JsonObject)m1.DeepClone();
                if (tier >= MoonTiers) next["inProc"] = 3;
                runes["m1"] = next;
                return new JsonObject { ["reward"] = reward, ["m1"] = Copy(next) };
            }
            // Phase 2: a rune item of the event "m2" turns into the event's reward.
            JsonObject m2 = runes["m2"] as JsonObject;
            if (m2 == null || Text(m2["eventId"]) != r["eid"]) throw new Refusal(NoSuchEvent, "no moon rune event " + r["eid"]);
            int itemType = r.Int("itype");
            JsonObject rewardOf = m2["rewards"]?[itemType.ToString()] as JsonObject ?? throw new Refusal(NotSold, "item " + itemType + " is no moon rune");
            TakeItem(seed, itemType, 1);
            foreach (var item in rewardOf)
                AddItem(seed, int.Parse(item.Key), Num(item.Value));
            return new JsonObject { ["reward"] = Arr(rewardOf.DeepClone()), ["itemType"] = itemType };
        }

        // ---- the gamble (GambleMenu: token item 599 at 5 gems; basic rounds take 1 token, advanced ones 6 after the first) ----

        const int Token = 599, TokenPrice = 5, AdvancedTokens = 6;
        static readonly int[] Prizes = { 1, 2, 3, 5, 7, 102, 351, 901, 922, 10003, 10011 };

        // An event of the advanced gamble, the shooting game, is set up in state["settings"]["gambleEvent"] =
        // { itemid, count, holidayType (the festival theme, 1 the everyday one), icon: ["<itemId>"...] }:
        // while it is there, an advanced round takes count of the item itemid instead of tokens.
        static JsonObject GambleEvent(Request r) => r.State["settings"]?["gambleEvent"] as JsonObject;

        [Php("getAdvancedGambleInfo")]
        static JsonObject AdvancedGambleInfo(Request r) {
            Players.Require(r);
            var data = new JsonObject { ["prizeList"] = Arr(Prizes.Select(p => (JsonNode)p).ToArray()), ["hasEvent"] = 0 };
            if (GambleEvent(r) is JsonObject ev) {
                data["hasEvent"] = 1;
                data["itemid"] = Num(ev["itemid"]);
                data["count"] = Num(ev["count"]);
                data["token"] = Num(ev["count"]);
                data["holidayType"] = ev["holidayType"] == null ? 1 : Num(ev["holidayType"]);
                data["advancedStatus"] = 1;
                // The client reads each icon as text ("101" or "i101").
                var icons = ev["icon"] is JsonArray list ? list.ToList() : (ev["icon"] as JsonObject ?? new JsonObject()).Select(i => i.Value).ToList();
                data["icon"] = Arr(icons.Select(i => (JsonNode)Text(i)).ToArray());
            }
            return new JsonObject { ["data"] = data };
        }

        [Php("chooseMmbCard")]
        static JsonObject ChooseCard(Request r) {
            JsonObject seed = SeedOf(r);
            bool advanced = r.Int("advanced") == 1;
            if (advanced && GambleEvent(r) is JsonObject ev)
                TakeItem(seed, (int)Num(ev["itemid"]), Math.Max(1, Num(ev["count"])));
            else if (!advanced && Text(seed["hasFreePlay"]) == "true")
                seed["hasFreePlay"] = "false";
            else if (!advanced)
                TakeItem(seed, Token, 1);
            else if (Num(seed["hasAdvanced"]) == 2) {
                TakeItem(seed, Token, 1);
                seed["hasAdvanced"] = 1;
            } else
                TakeItem(seed, Token, AdvancedTokens);
            var boxes = Prizes.OrderBy(_ => Dice.Next()).Take(3).ToArray();
            int prize = boxes[0];
            AddItem(seed, prize, 1);
            return new JsonObject { ["prize"] = prize, ["boxes"] = Arr(boxes.OrderBy(_ => Dice.Next()).Select(b => (JsonNode)b).ToArray()) };
        }

        [Php("getToken")]
        [Php("getTokens")]
        static JsonObject BuyTokens(Request r) {
            JsonObject seed = SeedOf(r);
            if (r.Int("iid") != Token) throw new Refusal(NotSold, "item " + r["iid"] + " is no token");
            int count = r.Name == "getTokens" ? r.Int("count") : 1;
            if (count <= 0) throw new Refusal(BadValue, "bad count");
            SpendGems(seed, (long)TokenPrice * count);
            AddItem(seed, Token, count);
            return new JsonObject { ["result"] = Arr(Token, ItemCount(seed, Token)) };
        }

        // ---- the memory game (the figures of CardFlipGameFakeNetRequest: 16 cards of three symbols, 3 free turns every 30 s, 5 turns for 100 gems twice) ----

        static readonly int[] Symbols = { 6081, 6082, 6083 };
        const int Cards = 16, GameId = 90, SageTower = 1, MaxFreeTurns = 3, BuyLimit = 2, TurnsPerBuy = 5, TurnPrice = 100, Hero = 2, RefillSeconds = 30;

        static JsonObject Game(JsonObject player) {
            if (player["memoryGame"] is JsonObject g) return g;
            g = new JsonObject { ["board"] = NewBoard(), ["faceUp"] = new JsonArray(), ["free"] = MaxFreeTurns, ["pay"] = 0,
                ["lastRefill"] = Now, ["bought"] = 0, ["inGame"] = true, ["total"] = new JsonObject(), ["lastUnmatched"] = new JsonObject() };
            player["memoryGame"] = g;
            return g;
        }

        static JsonArray NewBoard() => new JsonArray(Enumerable.Range(0, Cards).Select(_ => (JsonNode)Symbols[Dice.Next(Symbols.Length)]).ToArray());

        /// <summary>The symbol at a board position (1 to 16), 0 elsewhere.</summary>
        static long Sym(JsonObject g, long pos) => pos >= 1 && pos <= Cards ? Num(g["board"][(int)pos - 1]) : 0;

        static List<long> FaceUp(JsonObject g) => g["faceUp"].AsArray().Select(Num).ToList();

        static void Refill(JsonObject g) {
            long now = Now;
            if (now - Num(g["lastRefill"]) >= RefillSeconds) {
                g["free"] = Math.Max(Num(g["free"]), MaxFreeTurns);
                g["lastRefill"] = now;
            }
        }

        [Php("memoryGame")]
        static JsonObject MemoryGame(Request r) {
            JsonObject seed = SeedOf(r), g = Game(r.Player);
            Refill(g);
            long resume = Num(g["lastRefill"]) + RefillSeconds;
            var faceUp = FaceUp(g);
            switch (r["action"]) {
                case "getGameInfo": {
                    var matched = new JsonObject();
                    int pairs = faceUp.Count - faceUp.Count % 2;
                    for (int i = 0; i < pairs; i++) matched[faceUp[i].ToString()] = Sym(g, faceUp[i]);
                    long first = faceUp.Count % 2 == 1 ? faceUp[^1] : 0;
                    return new JsonObject {
                        ["leftTurnNum"] = Num(g["free"]) + Num(g["pay"]), ["leftFreeTurn"] = Num(g["free"]), ["turnResumeTime"] = resume,
                        ["isInGame"] = g["inGame"]?.GetValue<bool>() == true, ["lastGameUnMatch"] = Copy(g["lastUnmatched"]), ["matchedSym"] = matched,
                        ["firstFlipPos"] = first, ["firstSymbol"] = Sym(g, first), ["totalSymNum"] = Copy(g["total"]),
                        ["gameId"] = GameId, ["sageTowerSwitch"] = SageTower, ["maxTurnRecover"] = MaxFreeTurns, ["turnRefillInterval"] = RefillSeconds,
                        ["buyTurnNumLimit"] = BuyLimit, ["turnNumBuyOnce"] = TurnsPerBuy, ["buyTurnPrice"] = TurnPrice, ["hero"] = Hero,
                        ["titleKey"] = "MemoryGame.Title", ["descKey"] = "MemoryGame.Desc",
                        ["itemIdList"] = new JsonObject(Symbols.Select((s, i) => KeyValuePair.Create(i.ToString(), (JsonNode)s))),
                        ["leftBuyTurnTime"] = BuyLimit - Num(g["bought"]),
                    };
                }
                case "openCard": {
                    if (g["inGame"]?.GetValue<bool>() != true) throw new Refusal(NotYet, "no game under way");
                    long firstPos = r.Int("firstIndex"), second = r.Int("secondIndex");
                    var answer = new JsonObject { ["turnResumeTime"] = resume };
                    if (second > 0) {
                        if (Num(g["free"]) + Num(g["pay"]) <= 0) throw new Refusal(NotYet, "no turns left");
                        if (faceUp.Contains(second)) throw new Refusal(BadValue, "card " + second + " is face up");
                        if (firstPos == 0 && faceUp.Count % 2 == 1) firstPos = faceUp[^1];
                        bool matched = Sym(g, firstPos) == Sym(g, second) && firstPos != second;
                        if (matched) {
                            faceUp.Add(second);
                            if (!faceUp.Contains(firstPos)) faceUp.Add(firstPos);
                        } else if (faceUp.Count % 2 == 1 && faceUp[^1] == firstPos)
                            faceUp.RemoveAt(faceUp.Count - 1);
                        if (Num(g["free"]) > 0) g["free"] = Num(g["free"]) - 1; else g["pay"] = Num(g["pay"]) - 1;
                        answer["symbol"] = Sym(g, second);
                        answer["isMatched"] = matched;
                        answer["firstIndex"] = firstPos;
                        answer["firstSymbol"] = Sym(g, firstPos);
                    } else {
                        if (firstPos < 1 || firstPos > Cards || faceUp.Contains(firstPos)) throw new Refusal(BadValue, "no card " + firstPos);
                        faceUp.Add(firstPos);
                        answer["symbol"] = Sym(g, firstPos);
                        answer["isMatched"] = false;
                    }
                    g["faceUp"] = new JsonArray(faceUp.Select(p => (JsonNode)p).ToArray());
                    return answer;
                }
                case "buyOneGame":
                    if (g["inGame"]?.GetValue<bool>() == true && faceUp.Count < Cards) throw new Refusal(BadValue, "a game is under way");
                    g["board"] = NewBoard();
                    g["faceUp"] = new JsonArray();
                    g["inGame"] = true;
                    return new JsonObject { ["gameId"] = GameId };
                case "buyOneTurn":
                    if (Num(g["bought"]) >= BuyLimit) throw new Refusal(BadValue, "no more turns to buy today");
                    SpendGems(seed, TurnPrice);
                    g["bought"] = Num(g["bought"]) + 1;
                    g["pay"] = Num(g["pay"]) + TurnsPerBuy;
                    return new JsonObject { ["curFreeTurns"] = Num(g["free"]), ["curTurns"] = Num(g["free"]) + Num(g["pay"]), ["curMithril"] = Gems(seed) };
                case "getReward": {
                    if (faceUp.Count % 2 == 1) faceUp.RemoveAt(faceUp.Count - 1);
                    var won = new JsonObject();
                    for (int i = 0; i + 1 < faceUp.Count; i += 2) {
                        string sym = Sym(g, faceUp[i]).ToString();
                        won[sym] = Num(won[sym]) + 1;
                    }
                    JsonObject total = Obj(g, "total");
                    foreach (var w in won) {
                        AddItem(seed, int.Parse(w.Key), Num(w.Value));
                        total[w.Key] = Num(total[w.Key]) + Num(w.Value);
                    }
                    var unflipped = new JsonObject();
                    for (int pos = 1; pos <= Cards; pos++)
                        if (!faceUp.Contains(pos)) unflipped[pos.ToString()] = Sym(g, pos);
                    g["lastUnmatched"] = unflipped.DeepClone();
                    g["faceUp"] = new JsonArray(faceUp.Select(p => (JsonNode)p).ToArray());
                    g["inGame"] = false;
                    return new JsonObject { ["symbolNum"] = won, ["totalSymbolNum"] = Copy(total), ["unflipCards"] = unflipped };
                }
                default:
                    throw new Refusal(BadValue, "unknown action " + r["action"]);
            }
        }

        // ---- the wheel game (WheelGameMenu): open while the seed's "wheelgame" window runs. A spin takes a wheel
        // token (when the player has one) or gems and stops on one of eight slots; a key (item 2401) opens the next
        // of the chest's five key holes, the fifth gives the chest's jackpot and the holes close again. ----
        // The wheel is set up in state["settings"]["wheelGame"] = { prizes: [ { itemId, count } x 8 ], jackpot:
        // { itemId, count, chest ("wg_gold"...) }, price (gems), token (item), wheelType, heroType }, else the stand-in's.

        const int WheelKey = 2401, WheelToken = 2400, WheelPrice = 20, KeyHoles = 5;
        static readonly int[] WheelItems = { 1, WheelKey, 3, 901, WheelKey, 2, 922, 10003 };

        static JsonObject Wheel(Request r) {
            JsonObject w = r.State["settings"]?["wheelGame"] as JsonObject ?? new JsonObject();
            var prizes = (w["prizes"] as JsonArray)?.Select(Copy).ToArray()
                ?? WheelItems.Select(i => (JsonNode)new JsonObject { ["itemId"] = i, ["count"] = 1 }).ToArray();
            return new JsonObject {
                ["prizes"] = Arr(prizes), ["jackpot"] = Copy(w["jackpot"]) ?? new JsonObject { ["itemId"] = 10011, ["count"] = 1, ["chest"] = "wg_gold" },
                ["price"] = w["price"] == null ? WheelPrice : Num(w["price"]), ["tokenId"] = w["token"] == null ? WheelToken : Num(w["token"]),
                ["wheelType"] = Num(w["wheelType"]), ["heroType"] = Num(w["heroType"]),
            };
        }

        [Php("wheelGame")]
        static JsonObject WheelGame(Request r) {
            JsonObject seed = SeedOf(r), wheel = Wheel(r), mine = Obj(r.Player, "wheelGame");
            if (r["_ac"] != "spin") {
                wheel["keys"] = Num(mine["keys"]);
                return wheel;
            }
            long now = Now;
            if (Num(seed["wheelgame"]?["startTime"]) > now || Num(seed["wheelgame"]?["endTime"]) <= now)
                throw new Refusal(NotYet, "the wheel game is closed");
            int token = (int)Num(wheel["tokenId"]);
            if (ItemCount(seed, token) > 0) TakeItem(seed, token, 1);
            else SpendGems(seed, Num(wheel["price"]));
            int slot = Dice.Next(8);
            JsonNode prize = wheel["prizes"]["a" + slot];
            var answer = new JsonObject { ["slot"] = slot, ["prize"] = Copy(prize) };
            if (Num(prize["itemId"]) != WheelKey)
                AddItem(seed, (int)Num(prize["itemId"]), Math.Max(1, Num(prize["count"])));
            else if (Num(mine["keys"]) + 1 < KeyHoles)
                mine["keys"] = Num(mine["keys"]) + 1;
            else {
                JsonNode jackpot = wheel["jackpot"];
                AddItem(seed, (int)Num(jackpot["itemId"]), Math.Max(1, Num(jackpot["count"])));
                answer["jackpot"] = Copy(jackpot);
                mine["keys"] = 0;
            }
            answer["keys"] = Num(mine["keys"]);
            answer["gems"] = Gems(seed);
            return answer;
        }

        // ---- mines and the watchtower ----
        // state["mines"] = [ { tileId, xCoord, yCoord, tileType, tileLevel, ... } ]: the mines of the world map.

        const int MineEnergyItem = 3301, WatchTower = 14, HidePrice = 5;
        static readonly string[] ScanRanges = { "5x5", "7x7", "9x9", "11x11", "13x13", "15x15", "17x17", "19x19", "21x21", "23x23" };

        /// <summary>Lists the mines around (x, y) within the range of the city's watchtower; the next scan may start ten minutes later.</summary>
        [Php("scanTiles")]
        static JsonObject ScanTiles(Request r) {
            JsonObject seed = SeedOf(r);
            long now = Now;
            JsonObject scan = Obj(r.Player, "mineScan");
            if (Num(scan["unfreezeTS"]) > now) throw new Refusal(NotYet, "the scan is cooling down");
            int level = (int)(seed["buildings"] as JsonObject ?? new JsonObject()).SelectMany(c => (c.Value as JsonObject ?? new JsonObject()).Select(b => b.Value))
                .Where(b => Num(b?["a0"]) == WatchTower).Select(b => Num(b["a1"])).DefaultIfEmpty(1).Max();
            int half = int.Parse(ScanRanges[Math.Clamp(level, 1, ScanRanges.Length) - 1].Split('x')[0]) / 2;
            int x = r.Int("x"), y = r.Int("y");
            var found = (r.State["mines"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .Where(m => Math.Abs(Num(m["xCoord"]) - x) <= half && Math.Abs(Num(m["yCoord"]) - y) <= half);
            scan["scanTS"] = now;
            scan["unfreezeTS"] = now + 600;
            scan["keptRsTS"] = now + 3600;
            return new JsonObject {
                ["data"] = Arr(found.Select(m => m.DeepClone()).ToArray()),
                ["option"] = new JsonObject { ["scanTS"] = now, ["unfreezeTS"] = now + 600, ["keptRsTS"] = now + 3600, ["ranges"] = Arr(ScanRanges.Select(s => (JsonNode)s).ToArray()) },
            };
        }

        /// <summary>"use" an energy item, or "buyAndUse" it for the price of the next purchase (config "cost" by the items used).</summary>
        [Php("addMineEnergy")]
        static JsonObject AddMineEnergy(Request r) {
            JsonObject seed = SeedOf(r);
            JsonObject energy = Obj(seed, "mineEnergy"), config = Obj(energy, "config"), data = Obj(energy, "data");
            if (r.Int("iid") != Num(config["itemId"])) throw new Refusal(NotSold, "item " + r["iid"] + " gives no energy");
            if (r["_ac"] == "buyAndUse") {
                JsonObject cost = Obj(config, "cost");
                SpendGems(seed, Num(cost["a" + Math.Min(Num(data["used"]), cost.Count - 1)]));
            } else
                TakeItem(seed, r.Int("iid"), 1);
            data["used"] = Num(data["used"]) + 1;
            data["energy"] = Num(data["energy"]) + Math.Max(1, Num(config["exchange"]));
            return new JsonObject { ["data"] = Copy(data) };
        }

        /// <summary>Hides the city from scouts for a day, for 5 gems (Watchtower.useHide).</summary>
        [Php("useHide")]
        static JsonObject UseHide(Request r) {
            JsonObject seed = SeedOf(r);
            int cid = CityOf(r, seed);
            SpendGems(seed, HidePrice);
            Obj(seed, "antiscouting")["city" + cid] = Now + 86400;
            return new JsonObject { ["antiscouting"] = Num(seed["antiscouting"]["city" + cid]) };
        }
    }
}
