using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test for each job the game offers, played as a player would.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void SceneStartsInRealityWithFullStatsAndTheTableClosed()
    {
        var screen = Engine.Screen();
        Assert.Contains("text \"100/100hp\"", screen);
        Assert.Contains("text \"100.0%\"", screen);
        Assert.Contains("image Stick", screen);
        Assert.Contains("music reality-theme", screen);
        Assert.DoesNotContain("Wooden sword", screen);
        Assert.Equal(WorldState.InReality, World);
    }

    [Fact]
    public void PlayerMovesWithTheAxes()
    {
        Do("move 1 0 0.5");
        Assert.InRange(Player.Position.x, 2.5f, 4f);
        Assert.Equal(-5, Player.Position.z, 2);
        Assert.Contains($"Player at {Player.Position}", Engine.Screen());
    }

    [Fact]
    public void HarvestDropsTheTreesItemButTheRockNeedsLevelTwo()
    {
        ToTree();
        Do("attack");
        var screen = Engine.Screen();
        Assert.Contains("text \"1\" yellow", screen);
        Assert.Contains("Pickup at", screen);

        Do("move 0 -1 0.67", "move -1 0 0.05", "wait 0.6", "attack");
        screen = Engine.Screen();
        Assert.Contains("text \"requires +lvl\" grey", screen);
        Assert.Contains("error (", screen);
        Do("wait 1.5");
        Assert.DoesNotContain(Ingredient("Stone"), Find<InventoryManager>().Inventory.Keys);
    }

    [Fact]
    public void PickupsFlyToThePlayerAndApplesHeal()
    {
        Random.InitState(7);
        ToTree();
        var healed = false;
        for (var i = 0; i < 30 && !healed; i++)
        {
            Do("attack", "wait 0.6");
            healed = Engine.Screen().Contains("text \"healed +2\" green");
        }
        Assert.True(healed);
        var screen = Engine.Screen();
        Assert.Contains("image Wood", screen);
        Assert.Contains($"text \"{Find<InventoryManager>().GetTotal(Ingredient("Wood"))}x\"", screen);
    }

    [Fact]
    public void TheTableOpensTheCraftingCardsAndMovesTheCamera()
    {
        ToTable();
        Do("wait 0.5");
        var screen = Engine.Screen();
        Assert.Contains("Wooden sword", screen);
        Assert.Contains("Wooden club", screen);
        Assert.Equal(WorldState.Crafting, World);
        Assert.Equal(35, Camera.main.fieldOfView, 1);

        Do("move -1 0 1", "wait 0.5");
        Assert.DoesNotContain("Wooden sword", Engine.Screen());
        Assert.Equal(WorldState.InReality, World);
        Assert.Equal(60, Camera.main.fieldOfView, 1);

        Do("move 1 0 1", "wait 0.5", "dream", "wait 1");
        Assert.Equal(WorldState.InDream, World);
        Assert.DoesNotContain("Wooden sword", Engine.Screen());
        Assert.Equal(60, Camera.main.fieldOfView, 1);
    }

    [Fact]
    public void CraftingSpendsTheIngredientsGivesTheWeaponAndShowsTheNextBranch()
    {
        ToTable();
        Do("click Wooden sword");
        Assert.Equal(1, Player.WeaponLevel);
        Assert.Contains("Wooden club", Engine.Screen());

        Give("Wood", 3);
        Do("click Wooden sword");
        var screen = Engine.Screen();
        Assert.Equal(2, Player.WeaponLevel);
        Assert.Contains("image Wooden sword", screen);
        Assert.Contains("Stone axe", screen);
        Assert.DoesNotContain("Wooden club", screen);
        Assert.Equal(1, Find<InventoryManager>().GetTotal(Ingredient("Wood")));

        Give("Stone", 5);
        Give("Slime", 3);
        Give("Dream petal", 4);
        Do("click Stone axe", "click Dream blade", "click Nightmare hammer");
        Assert.Equal(5, Player.WeaponLevel);
        Assert.Empty(Object.FindObjectsOfType<UICraftableRecipe>());
    }

    [Fact]
    public void TheDreamShowsItsWorldDrainsManaAndEndsAtZero()
    {
        Do("dream");
        var screen = Engine.Screen();
        Assert.Equal(WorldState.InDream, World);
        Assert.Contains("Dream crystal", screen);
        Assert.Contains("Intro enemy", screen);
        Assert.Contains("Dream fog", screen);
        Assert.DoesNotContain("Reality bush", screen);
        Assert.Contains("music dream-theme", screen);
        Assert.Contains("light rgba(0.60, 0.40, 1.00", screen);
        Assert.True(Player.CurrentMana < Player.MaxMana);

        Do("wait 5.2");
        screen = Engine.Screen();
        Assert.Equal(WorldState.InReality, World);
        Assert.Contains("Reality bush", screen);
        Assert.Contains("music reality-theme", screen);
        Assert.Contains("volume 0.85", screen);

        Do("dream");
        Assert.Equal(WorldState.InReality, World);
        Do("wait 3", "dream");
        Assert.Equal(WorldState.InDream, World);
        Assert.Matches("music dream-theme at 5\\.", Engine.Screen());
    }

    [Fact]
    public void EggsFallInTheDreamAndHatchOrJustGoInReality()
    {
        Do("dream");
        Spawn(EggPrefab(4), new Vector3(8, 0, -10));
        Do("wait 2.2");
        Assert.Equal(2, Shown(Engine.Screen(), "Jumper egg at"));

        Do("wait 1");
        var screen = Engine.Screen();
        Assert.Contains("Jumper at", screen);
        Assert.Contains("Shell top at", screen);
        Assert.True(Object.FindObjectsOfType<EnemyBullet>().Length >= 24);

        Do("wait 1");
        Assert.True(Object.FindObjectsOfType<EnemyEgg>().Length + Object.FindObjectsOfType<EnemyAgent>().Length <= 2);

        Do("wait 1.5");
        Assert.Equal(WorldState.InReality, World);
        var egg = Spawn(EggPrefab(0), new Vector3(8, 0, -10));
        Do("wait 3.2");
        Assert.False(egg.gameObject.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<EnemyAgent>());
    }

    [Fact]
    public void EnemiesShootTheirPatternAndAreKnockedBackAndKilled()
    {
        Find<EnemyManager>().enabled = false;
        Do("dream");
        var expected = new[] { 1, 3, 5, 10 };
        for (var stage = 0; stage < 4; stage++)
        {
            var shooter = Spawn(Get<EnemyAgent>(EggPrefab(stage), "_enemyToSpawn"), new Vector3(8, 0, -10));
            Do(stage == 3 ? "wait 1.6" : "wait 0.45");
            shooter.Despawn();
            var shot = Object.FindObjectsOfType<EnemyBullet>();
            Assert.Equal(expected[stage], shot.Length);
            foreach (var bullet in shot) bullet.Despawn();
        }

        var enemyPrefab = Get<EnemyAgent>(EggPrefab(0), "_enemyToSpawn");
        var near = Spawn(enemyPrefab, Player.Position + new Vector3(0, 0, 2));
        Do("attack");
        Assert.Contains("text \"1\" yellow", Engine.Screen());
        Do("wait 0.4");
        Assert.True((near.transform.position - Player.Position).magnitude > 4);
        Assert.True(near.gameObject.activeSelf);

        Player.ChangeWeapon(Tree[3].Recipes[0].CraftedWeapon);
        var doomed = Spawn(enemyPrefab, Player.Position + new Vector3(0, 0, 2));
        Do("wait 0.2", "attack");
        Assert.False(doomed.gameObject.activeSelf);
        Do("wait 1.5");
        Assert.Equal(1, Find<InventoryManager>().GetTotal(Ingredient("Slime")));

        // The killed enemy comes back from the pool outside the arena and walks back in.
        var back = Spawn(enemyPrefab, new Vector3(14, 0, -5));
        Assert.Same(doomed, back);
        Do("wait 3");
        Assert.True(back.transform.position.x < 11.3f && back.transform.position.z < 1.28f);
    }

    [Fact]
    public void BulletsHurtThePlayerBreakOnAttacksAndGoOnWaking()
    {
        Find<EnemyManager>().enabled = false;
        Do("dream");
        var prefab = Get<EnemyBullet>(EggPrefab(0), "_enemyBulletPrefab");
        Spawn(prefab, Player.Position + new Vector3(3, 0, 0)).SetVelocity(new Vector3(-1, 0, 0), 7);
        Do("wait 0.6");
        var screen = Engine.Screen();
        Assert.Contains("text \"10\" red", screen);
        Assert.Contains("text \"90/100hp\"", screen);

        var target = Spawn(prefab, Player.Position + new Vector3(0, 0, 1.5f));
        target.SetVelocity(Vector3.zero, 0);
        Do("attack");
        Assert.False(target.gameObject.activeSelf);
        Assert.Contains($"Bullet burst at {target.transform.position}", Engine.Screen());

        Spawn(prefab, new Vector3(8, 0, -10)).SetVelocity(new Vector3(0, 0, 1), 1);
        Do("wait 5");
        Assert.Equal(WorldState.InReality, World);
        Assert.Empty(Object.FindObjectsOfType<EnemyBullet>());
        screen = Engine.Screen();
        Assert.Contains("text \"90/100hp\"", screen);
        Assert.DoesNotContain("Bullet burst", screen);
    }

    [Fact]
    public void DeathStopsTheMusicTheEnemiesAndThePlayer()
    {
        Find<EnemyManager>().enabled = false;
        Do("dream");
        Spawn(Get<EnemyAgent>(EggPrefab(0), "_enemyToSpawn"), new Vector3(8, 0, -10));
        var prefab = Get<EnemyBullet>(EggPrefab(0), "_enemyBulletPrefab");
        for (var i = 0; i < 10; i++) Spawn(prefab, Player.Position);
        Do("wait 0.2");
        var screen = Engine.Screen();
        Assert.Contains("text \"0/100hp\"", screen);
        Assert.DoesNotContain("music", screen);

        var position = Player.Position;
        Do("move 1 0 2.5", "dream");
        Assert.Equal(position, Player.Position);
        Assert.DoesNotContain("enemy-hit", Engine.Screen());
    }

    [Fact]
    public void ACraftFinishesTheStageAndEveryEnemyGoes()
    {
        Find<EnemyManager>().enabled = false;
        Do("dream");
        var enemy = Spawn(Get<EnemyAgent>(EggPrefab(0), "_enemyToSpawn"), new Vector3(8, 0, -10));
        Do("wait 5.2");
        ToTable();
        Give("Wood", 2);
        Do("click Wooden sword", "move -1 0 1", "wait 0.5", "dream");
        Assert.Equal(1, Gameplay.CurrentStage);
        Assert.Equal(WorldState.InDream, World);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.DoesNotContain("Jumper at", Engine.Screen());
    }

    [Fact]
    public void TheStatsPanelFollowsHealthManaAndBlinksWhenFull()
    {
        var stats = Find<UIPlayerStats>();
        var mana = Get<UnityEngine.UI.Image>(stats, "_manaImage");
        var colours = Enumerable.Range(0, 8).Select(_ => { Engine.Run(0.05f); return mana.color.r; }).ToList();
        Assert.Contains(colours, c => c < 0.5f);

        Player.Damage(25);
        Do("wait 0.3");
        Assert.Contains("text \"75/100hp\"", Engine.Screen());
        Assert.Equal(0.75f, Get<UnityEngine.UI.Image>(stats, "_healthImage").fillAmount, 2);
        Assert.Equal(1f, Get<UnityEngine.UI.Image>(stats, "_healthBackImage").fillAmount, 2);
        Do("wait 0.8");
        Assert.Equal(0.75f, Get<UnityEngine.UI.Image>(stats, "_healthBackImage").fillAmount, 2);

        Do("dream", "wait 3.5");
        var screen = Engine.Screen();
        Assert.Contains("text \"not enough mana\"", screen);
        Assert.DoesNotContain("press space to dream", screen);
        Assert.Contains($"text \"{Player.CurrentMana / Player.MaxMana * 100:##0.0}%\"", screen);
        Assert.Equal(Color.white.ToString(), mana.color.ToString());
    }

    [Fact]
    public void TheDebugTableAddsZeroEntriesAndClears()
    {
        var table = Find<NewBehaviourScript>().table;
        Do("gui Add", "gui Add");
        Assert.Equal(2, table.Dic.Count);
        Assert.All(table.Dic.Values, v => Assert.Equal(Vector3.zero.ToString(), v.ToString()));
        Do("gui Clear");
        Assert.Empty(table.Dic);
    }

    [Fact]
    public void TheDebugViewsRunTheInventoryStepsAndShowEveryBranch()
    {
        Scene.Load(debug: true);
        ToTable();
        var screen = Engine.Screen();
        foreach (var weapon in Tree.SelectMany(b => b.Recipes).Select(r => r.CraftedWeapon.Name)) Assert.Contains(weapon, screen);

        Do("wait 2.6");
        var inventory = Find<InventoryManager>();
        Assert.Equal(15, inventory.GetTotal(Ingredient("Wood")));
        Assert.Equal(3, inventory.GetTotal(Ingredient("Stone")));
        Do("wait 2");
        Assert.Equal(0, inventory.GetTotal(Ingredient("Stone")));
    }
}
