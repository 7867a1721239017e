using EquipLib;
using UnityEngine;

// Plays the engine's part: builds the placeholder dog, starts it, then equips and takes off one item
// of each slot as game code would, printing what the dog shows after each step.
Transform dog = DogScene.Build();
Equip equip = DogScene.Start(dog);
Debug.Log("start:           " + DogScene.Describe(dog));

EquipVO[] items =
{
    DogScene.Item(ESlot.Hat, "Hat"),
    DogScene.Item(ESlot.Glasses, "Glasses"),
    DogScene.Item(ESlot.Clothes, "Clothes"),
    DogScene.Item(ESlot.Neck, "Scarf"),
    DogScene.Item(ESlot.CollarPendant, "Bell"),
};
foreach (EquipVO item in items)
{
    equip.EquipOn(item);
    Debug.Log(("equip " + item.name9 + ":").PadRight(17) + DogScene.Describe(dog));
}
foreach (EquipVO item in items)
{
    equip.Unequip(item);
    Debug.Log(("unequip " + item.name9 + ":").PadRight(17) + DogScene.Describe(dog));
}
