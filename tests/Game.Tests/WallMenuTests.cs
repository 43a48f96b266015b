using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

// The wall's menu, opened by a tap on the wall of the city: its details; its defences with the room
// the wall gives them, where a defence's row opens its training; the training sent switches to the
// defences in training, which the wall's queue holds.
[Collection("Engine")]
public class WallMenuTests
{
    [Fact]
    public void TheWallsMenuTrainsADefenceAndShowsItInTraining()
    {
        using var game = NewPlayer.OnTheMainScreen();
        EngineHost.RethrowExceptions = true;
        try {
            Assert.True(game.Click("Wall"));
            game.RunUntilIdle(3000, 30);
            var menu = Assert.IsType<WallMenu>(MenuMgr.instance.GetCurMenu());
            Assert.Contains("\"Wall (Lv 1)\"", game.Screen());

            Assert.True(game.Click("Train"));
            game.Settle();
            // The level 1 wall's room for the first kind of defence, none of it used.
            Assert.Contains(": 0/100\"", game.Screen());
            // The crossbows' row (the wall's defences come in no set order).
            var row = ((object[])menu.wallTroops.troopList.Items.ToBuiltin(typeof(object))).Cast<WallTroopItem>().First(r => r.title.txt == "Crossbows");
            game.Tap(row.btnSelect.ScreenRect.center.x, row.btnSelect.ScreenRect.center.y);
            game.RunUntilIdle(3000, 30);
            // As many as the wall has room for, the city's resources allowing.
            Assert.Equal("50", menu.menuTrainWall.trainCnt.txt);

            game.Tap(menu.menuTrainWall.btnTrain.ScreenRect.center.x, menu.menuTrainWall.btnTrain.ScreenRect.center.y);
            Assert.True(game.RunUntil(() => menu.selectedTab == 2));
            game.RunUntilIdle(3000, 30);
            var training = (Walls.TrainInfo)Walls.instance().Queue.GetTraiQueue()[0];
            Assert.Equal((53, 50), (training.itemType, training.quant));
            Assert.Contains("\"Train:50\"", game.Screen());

            // The training's end (25 minutes) counts the crossbows in the Train list, without a reopening
            // (and brings the resources that the operator gives meanwhile).
            game.Server.Edit(s => { for (int r = 0; r <= 4; r++) GameServer.City.AddResource(s["players"][Datas.instance().tvuid().ToString()]["seed"].AsObject(), GameMain.instance().getCurCityId(), r, 5000); });
            Assert.True(game.Click("Train"));
            Assert.True(game.RunUntil(() => Walls.instance().getUnitCountForType(53) == 50, 50000));
            game.Settle();
            Assert.Contains("\"Owned: 50\"", game.Screen());

            // With them, in the wall's menu opened again, a quarter of the crossbows' top trains; another quarter,
            // chosen on their Train page meanwhile, stays when that training ends (the owned count follows) and trains.
            Assert.True(game.Click("button_home_normal"));
            game.RunUntilIdle(3000, 30);
            Assert.True(game.Click("Wall"));
            game.RunUntilIdle(3000, 30);
            menu = Assert.IsType<WallMenu>(MenuMgr.instance.GetCurMenu());
            Assert.True(game.Click("Train"));
            void ChooseAQuarter() {
                game.RunUntilIdle(3000, 30);
                var crossbows = ((object[])menu.wallTroops.troopList.Items.ToBuiltin(typeof(object))).Cast<WallTroopItem>().First(r => r.title.txt == "Crossbows");
                game.Tap(crossbows.btnSelect.ScreenRect.center.x, crossbows.btnSelect.ScreenRect.center.y);
                game.RunUntilIdle(3000, 30);
                var slider = GUIRecorder.Records.Last(r => r.Kind == "HorizontalSlider").Rect;
                game.Tap(slider.x + slider.width / 4, slider.center.y);
            }
            ChooseAQuarter();
            int first = int.Parse(menu.menuTrainWall.trainCnt.txt);
            game.Tap(menu.menuTrainWall.btnTrain.ScreenRect.center.x, menu.menuTrainWall.btnTrain.ScreenRect.center.y);
            Assert.True(game.RunUntil(() => menu.selectedTab == 2));
            Assert.True(game.Click("Train"));
            ChooseAQuarter();
            string chosen = menu.menuTrainWall.trainCnt.txt;
            Assert.True(game.RunUntil(() => Walls.instance().getUnitCountForType(53) == 50 + first, 50000));
            game.RunUntilIdle(3000, 30);
            Assert.Contains("\"You own " + (50 + first) + "\"", game.Screen());
            Assert.Equal(chosen, menu.menuTrainWall.trainCnt.txt);
            game.Tap(menu.menuTrainWall.btnTrain.ScreenRect.center.x, menu.menuTrainWall.btnTrain.ScreenRect.center.y);
            Assert.True(game.RunUntil(() => Walls.instance().Queue.GetTraiQueue().length == 1));
            Assert.Equal(chosen, ((Walls.TrainInfo)Walls.instance().Queue.GetTraiQueue()[0]).quant.ToString());
        } finally {
            EngineHost.RethrowExceptions = false;
        }
    }
}
