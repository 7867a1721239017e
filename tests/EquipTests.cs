/*
 * Checks Equip through the placeholder dog: each test builds its own dog, starts it as the engine
 * would, then equips or unequips items and compares DogScene.Describe's text or the renderers'
 * fields. The item bundle is static in DogScene and is loaded only on the first build, so every
 * test after the first reuses the same item assets.
 */
using System;
using System.IO;
using System.Linq;
using EquipLib;
using UnityEngine;
using Xunit;

public class EquipTests
{
    /// <summary>
    /// If the node is not under the dog, Equip.FindChild gives null, and this call throws instead
    /// of returning null.
    /// </summary>
    static SkinnedMeshRenderer RendererOn(Transform dog, string node)
    {
        return Equip.FindChild(dog, node).GetComponent<SkinnedMeshRenderer>();
    }

    [Fact]
    public void StartOnTheCharacterReachesEverySlot()
    {
        Transform dog = DogScene.Build();
        Equip equip = DogScene.Start(dog);
        equip.EquipOn(DogScene.Item(ESlot.Hat, "Hat"));
        equip.EquipOn(DogScene.Item(ESlot.Clothes, "Clothes"));
        equip.EquipOn(DogScene.Item(ESlot.Neck, "Scarf"));
        equip.EquipOn(DogScene.Item(ESlot.CollarPendant, "Bell"));
        Assert.Equal("Bip001 Head: Hat | polySurface39: Clothes (ClothesCloth, ClothesEyes) | Dog_collar: Bell | neck: Scarf", DogScene.Describe(dog));
    }

    [Fact]
    public void FindChildSearchesDepthFirstAndGivesNullWhenMissing()
    {
        Transform dog = DogScene.Build();
        // The extra "Bip001 Head" comes after Bip001 among the dog's children. Because Bip001's
        // own "Bip001 Head" is found first, the search must go into Bip001 before it moves on to
        // later siblings.
        new GameObject("Bip001 Head").transform.parent = dog;
        Assert.Equal("Bip001", Equip.FindChild(dog, "Bip001 Head").parent.name);
        // Only the items' bone chains have a "Tail" node; the dog has none.
        Assert.Null(Equip.FindChild(dog, "Tail"));
    }

    [Fact]
    public void HatAndGlassesAreWornTogetherAndANewHatReplacesTheOld()
    {
        Transform dog = DogScene.Build();
        Equip equip = DogScene.Start(dog);
        equip.EquipOn(DogScene.Item(ESlot.Hat, "Hat"));
        equip.EquipOn(DogScene.Item(ESlot.Glasses, "Glasses"));
        // Cap takes the hat slot from Hat. Glasses stay on the head, and Cap is listed after them
        // because it was attached later.
        equip.EquipOn(DogScene.Item(ESlot.Hat, "Cap"));
        Assert.StartsWith("Bip001 Head: Glasses, Cap |", DogScene.Describe(dog));
        equip.Unequip(DogScene.Item(ESlot.Hat, "Cap"));
        Assert.StartsWith("Bip001 Head: Glasses |", DogScene.Describe(dog));
    }

    [Fact]
    public void ClothesTakeTheDogsBonesAndComeOffToItsOwnOutfit()
    {
        Transform dog = DogScene.Build();
        Equip equip = DogScene.Start(dog);
        SkinnedMeshRenderer body = RendererOn(dog, "polySurface39");
        Transform[] ownBones = body.bones;
        equip.EquipOn(DogScene.Item(ESlot.Clothes, "Clothes"));
        Assert.Contains("polySurface39: Clothes (ClothesCloth, ClothesEyes) |", DogScene.Describe(dog));
        // Equal compares the arrays element by element. The body keeps the dog's two bones, not
        // the item's three, which include Tail.
        Assert.Equal(ownBones, body.bones);
        // Coat replaces Clothes. Taking it off brings back the dog's own mesh and materials, not
        // the Clothes that were worn before it.
        equip.EquipOn(DogScene.Item(ESlot.Clothes, "Coat"));
        equip.Unequip(DogScene.Item(ESlot.Clothes, "Coat"));
        Assert.Contains("polySurface39: Dog (Fur, Eyes) |", DogScene.Describe(dog));
        Assert.Equal(ownBones, body.bones);
    }

    [Fact]
    public void NeckItemIsBoundToTheBodyAndOnlyOneIsWorn()
    {
        Transform dog = DogScene.Build();
        Equip equip = DogScene.Start(dog);
        equip.EquipOn(DogScene.Item(ESlot.Neck, "Scarf"));
        // The stub's FindChild looks only at direct children, so the scarf sits directly under the
        // dog.
        SkinnedMeshRenderer scarf = dog.FindChild("Scarf").GetComponent<SkinnedMeshRenderer>();
        Assert.True(scarf.gameObject.activeSelf);
        Assert.Equal(RendererOn(dog, "polySurface39").bones, scarf.bones);
        equip.EquipOn(DogScene.Item(ESlot.Neck, "Bowtie"));
        // The second neck item replaces the first rather than being added beside it.
        Assert.EndsWith("neck: Bowtie", DogScene.Describe(dog));
        equip.Unequip(DogScene.Item(ESlot.Neck, "Bowtie"));
        Assert.EndsWith("neck: ", DogScene.Describe(dog));
    }

    [Fact]
    public void PendantDressesTheCollarAndComesOffByHidingIt()
    {
        Transform dog = DogScene.Build();
        Equip equip = DogScene.Start(dog);
        SkinnedMeshRenderer collar = RendererOn(dog, "collar");
        equip.EquipOn(DogScene.Item(ESlot.CollarPendant, "Bell"));
        Assert.Equal("Bell", collar.sharedMesh.name);
        // The collar is skinned to the body's bones, not to those of the Bell asset.
        Assert.Equal(RendererOn(dog, "polySurface39").bones, collar.bones);
        Assert.Equal(new[] { "Brass" }, collar.materials.Select(m => m.name));
        equip.Unequip(DogScene.Item(ESlot.CollarPendant, "Bell"));
        // Taking the pendant off hides Dog_collar instead of restoring the Leather collar.
        Assert.EndsWith("Dog_collar: hidden | neck: ", DogScene.Describe(dog));
        equip.EquipOn(DogScene.Item(ESlot.CollarPendant, "Bell"));
        Assert.EndsWith("Dog_collar: Bell | neck: ", DogScene.Describe(dog));
    }

    [Fact]
    public void ItemWithoutSlotOrAssetChangesNothing()
    {
        Transform dog = DogScene.Build();
        Equip equip = DogScene.Start(dog);
        string before = DogScene.Describe(dog);
        // The console is swapped so the warning can be read. The finally block restores it even if
        // EquipOn throws.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // The prefab here exists in the bundle, so only the missing slot stops this item.
            equip.EquipOn(new EquipVO { type = (int)ESlot.None, bundle = DogScene.Bundle, prefab = "Hat", name9 = "Ball" });
            // The bundle has no asset named Kite.
            equip.EquipOn(DogScene.Item(ESlot.Hat, "Kite"));
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Can't equip \"Ball\" because it doesn't specify an item slot", output.ToString());
        // Neither item changed anything Describe reports.
        Assert.Equal(before, DogScene.Describe(dog));
    }
}
