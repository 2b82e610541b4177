/*
 * Creates a new player save from a city generator and visits it. GenerateSave waits for the
 * generator's Complete promise, builds a bare save, marks the default level's intro as played,
 * lets the generator fill the save, and resolves with it. VisitClosest and SaveAndVisit then give
 * the save an ID one above the file server's current maximum, write it as XML, refresh the file
 * server, create the player and go to that player's city.
 */
using CityBuilder.Grid;
using Brineria.Game;
using System;
using Promises;
using Brineria.Game.Network;
using BRARIMEX.Collections;
using UnityEngine;

public class NewCityGenerator
{
    public void VisitClosest()
    {
        AutonomousGenerationParameters param = new AutonomousGenerationParameters()
        {
            allowedCells = new CellArea(GridCell.Get(0, 0), GridCell.Get(30, 20)),
        };

        AutonomousGenerator gen = new AutonomousGenerator(param);

        Action<PlayerSave> saveAction = (save) =>
        {
            // If the highest existing ID is 41, the new player gets 42. The ID is set before
            // writing so the file carries it, and Refresh runs after writing so the server lists
            // the new file.
            save.player.SetPlayerID(GameFileServer.Active.GetMaxPlayerID() + 1);
            save.player.UpdatePlayerID();
            Brineria.GameService.Active.SaveService.WritePlayerSaveXml(save);

            Debug.Log(string.Format("New Player ID: {0}", save.player.ID));

            GameFileServer.Active.Refresh();

            Player p = save.CreatePlayer();
            Brineria.GameService.Active.GoToPlayerCity(p.ID);
        };

        GenerateSave(gen).Tap(saveAction);
    }

    public void SaveAndVisit(AutonomousGenerator generator)
    {
        Action<PlayerSave> saveAction = (save) =>
        {
            save.player.SetPlayerID(GameFileServer.Active.GetMaxPlayerID() + 1);
            save.player.UpdatePlayerID();
            Brineria.GameService.Active.SaveService.WritePlayerSaveXml(save);

            Debug.Log(string.Format("New Player ID: {0}", save.player.ID));

            GameFileServer.Active.Refresh();

            Player p = save.CreatePlayer();
            Brineria.GameService.Active.GoToPlayerCity(p.ID);
        };

        GenerateSave(generator).Tap(saveAction);
    }

    public IPromise<PlayerSave> GenerateSave(CityGeneratorBase generator)
    {
        var retVal = new Deferred<PlayerSave>();
        generator.Complete
            .Then(() => GeneratePlayerSaveAsync(generator).Tap(save => retVal.Resolve(save)));
        return retVal;
    }

    protected IPromise<PlayerSave> GeneratePlayerSaveAsync(CityGeneratorBase generator)
    {
        var retVal = new Deferred<PlayerSave>();

        PlayerSave save = Brineria.GameService.Active.SaveService.CreateBarePlayerSave();

        save.Tutorial.PlayedIntro = new DynamicArray<string>
        {
            (string)Brineria.Game.GameLevels.Default
        };

        generator.FillPlayerSave(save);
        // Resolved synchronously; the Deferred only gives the result promise form for chaining.
        retVal.Resolve(save);

        return retVal;
    }
}
