using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules and error paths that the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void RecipesNeedEveryIngredientInFull()
    {
        CraftingIngredient stone = Ingredient("Stone"), slime = Ingredient("Slime");
        var axe = Tree[1].Recipes[0];
        Assert.False(axe.CheckIngredients(new Dictionary<CraftingIngredient, int> { { stone, 2 } }));
        Assert.False(axe.CheckIngredients(new Dictionary<CraftingIngredient, int> { { stone, 1 }, { slime, 1 } }));
        Assert.True(axe.CheckIngredients(new Dictionary<CraftingIngredient, int> { { stone, 2 }, { slime, 3 } }));
        var free = ScriptableObject.CreateInstance<CraftingRecipe>();
        free.Requirements = new CraftingRequirementDic();
        Assert.True(free.CheckIngredients(new Dictionary<CraftingIngredient, int>()));
    }

    [Fact]
    public void ConsumingRefusesTooManyAndRemovesAnEmptyRow()
    {
        var inventory = Find<InventoryManager>();
        CraftingIngredient wood = Ingredient("Wood"), stone = Ingredient("Stone");
        Give("Wood", 3);
        inventory.ConsumeInventory(wood, 4);
        Assert.Equal(3, inventory.GetTotal(wood));
        inventory.ConsumeInventory(stone, 1);
        Assert.False(inventory.Inventory.ContainsKey(stone));
        inventory.ConsumeInventory(wood, 3);
        Assert.False(inventory.Inventory.ContainsKey(wood));
        Assert.DoesNotContain("image Wood", Engine.Screen());
    }

    [Fact]
    public void PropsDropOnEveryHitInRealityEverySecondInTheDreamAndGateTheDreamLevel()
    {
        Do("wait 0");
        var tree = Object.FindObjectsOfType<HittableProp>().Single(p => p.name == "Tree");
        var sender = new PoolableObjectManager().SpawnObject(Get<AttackSphere>(Player, "_attackSpherePrefab"), new Vector3(0, -50, 0));
        int Drops() => Object.FindObjectsOfType<Collectable>().Count(c => !Get<bool>(c, "_isApple"));
        tree.Hit(sender);
        tree.Hit(sender);
        Assert.Equal(2, Drops());

        Do("dream");
        tree.Hit(sender);
        Assert.Contains("requires +lvl", Engine.Screen());
        Player.ChangeWeapon(Tree[1].Recipes[0].CraftedWeapon);
        var before = Drops();
        tree.Hit(sender);
        Assert.Equal(before + 1, Drops());
        tree.Hit(sender);
        Assert.Equal(before + 1, Drops());
        tree.Hit(sender);
        Assert.Equal(before + 2, Drops());
    }

    [Fact]
    public void EnemyCapFollowsTheStageAndResyncsOnEnteringTheDream()
    {
        var enemies = Find<EnemyManager>();
        enemies.enabled = false;
        int Eggs()
        {
            for (var i = 0; i < 5; i++) enemies.SpawnEnemy(0);
            return Object.FindObjectsOfType<EnemyEgg>().Length;
        }

        Do("dream");
        Assert.Equal(2, Eggs());
        Gameplay.ChangeWorldState(WorldState.InReality, false);
        Assert.Empty(Object.FindObjectsOfType<EnemyEgg>());
        Gameplay.ChangeWorldState(WorldState.InDream, false);
        Assert.Equal(2, Eggs());

        Gameplay.ChangeWorldState(WorldState.InReality, false);
        for (var i = 0; i < 3; i++) Gameplay.LevelUp();
        Gameplay.ChangeWorldState(WorldState.InDream, false);
        Assert.Equal(3, Eggs());
    }

    [Fact]
    public void CardsAndTheListGrowWithTheirRowsAndShrinkWhenReused()
    {
        ToTable();
        var list = Get<VerticalLayoutGroup>(Crafting, "_layoutGroup").GetComponent<RectTransform>();
        // Each card: 60 + (2 spacing + 30 row) per ingredient + 4 + 4 padding; the list: 5 + 5 padding and 10 between cards.
        Assert.All(Object.FindObjectsOfType<UICraftableRecipe>(), c => Assert.Equal(100, c.LayoutElement.preferredHeight));
        Assert.Equal(220, list.sizeDelta.y);

        Give("Wood", 2);
        Do("click Wooden sword");
        Assert.Equal(132, Object.FindObjectsOfType<UICraftableRecipe>().Single().LayoutElement.preferredHeight);
        Assert.Equal(142, list.sizeDelta.y);
    }

    [Fact]
    public void ThePoolHandsBackADespawnedInstanceOnceAndNeverADestroyedOne()
    {
        var pool = new PoolableObjectManager();
        var prefab = Get<DamageDisplay>(Player, "_damageDisplayPrefab");
        var first = pool.SpawnObject(prefab, Vector3.zero);
        first.Despawn();
        first.Despawn();
        Assert.Same(first, pool.SpawnObject(prefab, Vector3.zero));
        var second = pool.SpawnObject(prefab, Vector3.zero);
        Assert.NotSame(first, second);
        Assert.True(second.gameObject.activeSelf);

        second.Despawn();
        Object.Destroy(second.gameObject);
        var third = pool.SpawnObject(prefab, Vector3.zero);
        Assert.NotSame(second, third);
        Assert.True(third);
    }
}
