using System.Collections.Generic;
using Valleza.Server.Data;

/// <summary>
/// What a level's end gives the player: the cards of the level's win loot table (its first win
/// table the first time), or of its loss table. With apply, the loot goes to the player's data
/// and a win counts towards owning the level; without, it is only worked out, as a territory's
/// popup shows it before the battle. The battle's score and counts come along for the result's
/// screens; the loot does not depend on them.
/// </summary>
public static class FGameResultResolver
{
    public static Dictionary<string, int> DetermineResult(FLootContext context, FCampaignLevel level, FWorld.MapSubtype mapType, bool won, bool apply,
                                                          int score, int killedUnits, bool surrendered, bool timedOut, int lostUnits, int destroyedBuildings,
                                                          FRandom random, FMatchLootCollection loot)
    {
        FPlayerData playerData = FApp.PlayerData;
        if (loot == null)
        {
            loot = new FMatchLootCollection();
        }
        if (random == null)
        {
            // A dry run rolls on a copy of the sequence, so the battle's own rolls stay as they were.
            random = new FRandom(FApp.World != null ? FApp.World.Random.Seed : 0);
        }
        List<string> tables = new List<string>();
        if (won)
        {
            tables.Add(level.GetWinLootTableName(playerData, mapType));
        }
        else if (!surrendered)
        {
            tables.Add(level.GetLossLootTableName(playerData, mapType));
        }
        foreach (string name in tables)
        {
            FLootTable table = FApp.LootTableManager.GetLootTable(name);
            if (table == null)
            {
                continue;
            }
            List<FCard> cards = new List<FCard>();
            table.Evaluate(context, cards, random);
            foreach (FCard card in cards)
            {
                loot.AddCard(card, 1);
            }
        }

        if (apply)
        {
            FApp.LootTableManager.ApplyWinLoot(context, loot);
            if (won)
            {
                FLevelInfo info = playerData.GetLevelInfo(level.AlternateKey);
                info.Wins++;
                if (info.Wins == level.WinsToOwn)
                {
                    level.ApplyWinEffects(playerData);
                }
                playerData.NeedSave = true;
            }
        }
        return loot.ToDictionary();
    }
}
