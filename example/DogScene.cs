using System.Linq;
using EquipLib;
using UnityEngine;

/// <summary>
/// Placeholder scene, playing the engine's part: a dog and one bundle of items, with blank meshes
/// and materials.
/// </summary>
public static class DogScene
{
    public const string Bundle = "dog_items";
    static AssetBundle s_Items;

    /// <summary>
    /// Builds the dog, loading the item bundle the first time.
    /// </summary>
    public static Transform Build()
    {
        s_Items ??= new AssetBundle(Bundle, new GameObject("Hat"), new GameObject("Cap"), new GameObject("Glasses"),
            Skinned("Clothes", "ClothesCloth", "ClothesEyes"), Skinned("Coat", "CoatCloth", "CoatEyes"),
            Skinned("Scarf", "Wool"), Skinned("Bowtie", "Silk"), Skinned("Bell", "Brass"));

        Transform dog = new GameObject("Dog").transform;
        Transform hips = Node("Bip001", dog);
        Transform[] bones = { hips, Node("Bip001 Head", hips) };
        Renderer(Node("collar", Node("Dog_collar", dog)), "Collar", bones, "Leather");
        Renderer(Node("polySurface39", dog), "Dog", bones, "Fur", "Eyes");
        return dog;
    }

    /// <summary>
    /// Adds the start to the dog and starts it as the engine does.
    /// </summary>
    public static Equip Start(Transform dog)
    {
        dog.gameObject.AddComponent<EquipBehaviour>();
        dog.gameObject.SendMessage("Start");
        return dog.GetComponent<EquipBehaviour>().equip;
    }

    public static EquipVO Item(ESlot slot, string prefab)
    {
        return new EquipVO { type = (int)slot, bundle = Bundle, prefab = prefab, name9 = prefab };
    }

    /// <summary>
    /// What the dog shows: the items on its head, its body's mesh and materials, its collar, and
    /// any neck item.
    /// </summary>
    public static string Describe(Transform dog)
    {
        Transform head = Equip.FindChild(dog, "Bip001 Head");
        SkinnedMeshRenderer body = Equip.FindChild(dog, "polySurface39").GetComponent<SkinnedMeshRenderer>();
        Transform collar = Equip.FindChild(dog, "Dog_collar");
        var neck = dog.Cast<Transform>().Where(t => t.GetComponent<SkinnedMeshRenderer>() != null && t != body.transform);
        return "Bip001 Head: " + string.Join(", ", head.Cast<Transform>().Select(t => t.name))
            + " | polySurface39: " + body.sharedMesh.name + " (" + string.Join(", ", body.sharedMaterials.Select(m => m.name)) + ")"
            + " | Dog_collar: " + (collar.gameObject.activeSelf ? collar.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh.name : "hidden")
            + " | neck: " + string.Join(", ", neck.Select(t => t.name));
    }

    static Transform Node(string name, Transform parent)
    {
        Transform node = new GameObject(name).transform;
        node.parent = parent;
        return node;
    }

    static void Renderer(Transform node, string mesh, Transform[] bones, params string[] materials)
    {
        SkinnedMeshRenderer renderer = node.gameObject.AddComponent<SkinnedMeshRenderer>();
        renderer.sharedMesh = new Mesh { name = mesh };
        renderer.bones = bones;
        renderer.sharedMaterials = materials.Select(m => new Material { name = m }).ToArray();
    }

    /// <summary>
    /// An item whose skinned mesh carries bones named like the dog's, and one the dog lacks.
    /// </summary>
    static GameObject Skinned(string name, params string[] materials)
    {
        Transform item = new GameObject(name).transform;
        Transform hips = Node("Bip001", item);
        Transform[] bones = { hips, Node("Bip001 Head", hips), Node("Tail", hips) };
        Renderer(Node(name, item), name, bones, materials);
        return item.gameObject;
    }
}
