/*
 * Puts equipment on a rigged character and takes it off, one item per ESlot slot. toStart must run
 * first: it finds each slot's parent bone or mesh by name under the root transform, and every
 * later equip indexes those arrays. EquipOn and Unequip both go through Replace. Equipping loads
 * the item's prefab from an asset bundle in a coroutine and hands it to Attach, while taking off
 * runs at once through toTakeOff. Hat and glasses are instantiated under the head, neck items and
 * collar pendants have their skinned bones remapped by name onto the character's skeleton, and
 * clothes swap the mesh and materials of the body's own renderer, with a saved copy kept for
 * restoring.
 */
using AssetBundles;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The values index the two materials that change copies from an outfit; MaxMatCount (2) is the
/// length of the array it builds, so the source renderer must have at least that many shared
/// materials.
/// </summary>
public enum EMaterials
{
    ClothesMatIndex,
    EyesMatIndex,
    MaxMatCount
}
//穿装备的部位
public enum ESlot
{
    /// <summary>
    /// The numeric values matter because EquipOn casts the item's integer type straight to ESlot:
    /// Glasses is 1, Hat 2, Neck 3, CollarPendant 4, Clothes 5. Reordering them changes the slot
    /// every item goes to, and None (0) makes Replace log a warning.
    /// </summary>
    None,		    //null
    Glasses,        //眼睛
    Hat,		    //帽子
    Neck,		    //脖子
    CollarPendant,  //项圈
    Clothes,	    //衣服
    /// <summary>
    /// Sizes m_Slots, m_slotParent and m_TakeOffCount, so it has to stay the last value.
    /// </summary>
    MaxSlotCount,
}
public class Equip
{
    Transform transform;
    /// <summary>
    /// Only stores the root; no child lookup happens until toStart runs.
    /// </summary>
    public Equip(Transform tran)
    {
        transform = tran;
    }

    static string default_HeadSlot = "Bip001 Head";
    static string default_neckSlot = "Dog_collar";

    /// <summary>
    /// Object worn per slot, indexed by ESlot. Hat, Glasses and Neck fill it, while Clothes and
    /// CollarPendant change existing renderers and leave their entries empty.
    /// </summary>
    GameObject[] m_Slots;
    /// <summary>
    /// Parent transform per slot, found by toStart; an entry stays null when its name is not found,
    /// and Attach then skips equipping that slot.
    /// </summary>
    Transform[] m_slotParent;
    // Take-offs per slot, so an equip whose asset loads after a take-off of its slot is dropped.
    int[] m_TakeOffCount = new int[(int)ESlot.MaxSlotCount];

    static string default_collarSlot = "collar";
    static string default_clothesSlot = "polySurface39";
    /// <summary>
    /// Allocates each array only while it is null, so repeated calls keep both the worn items and
    /// the found parents. Hat and Glasses share the head bone, and Neck and Clothes share one mesh
    /// object whose renderer both of them use.
    /// </summary>
    public void toStart()
    {
        if (m_Slots == null)
        {
            m_Slots = new GameObject[(int)ESlot.MaxSlotCount];
        }
        if (m_slotParent == null)
        {
            m_slotParent = new Transform[(int)ESlot.MaxSlotCount];
            m_slotParent[(int)ESlot.Hat] = FindChild(transform, default_HeadSlot);
            m_slotParent[(int)ESlot.Glasses] = FindChild(transform, default_HeadSlot);
            m_slotParent[(int)ESlot.Neck] = FindChild(transform, default_clothesSlot);
            m_slotParent[(int)ESlot.CollarPendant] = FindChild(transform, default_neckSlot);
            m_slotParent[(int)ESlot.Clothes] = FindChild(transform, default_clothesSlot);
        }
    }

    /// <summary>  
    /// 递归查找子节点  
    /// </summary>  
    public static Transform FindChild(Transform t, string searchName)
    {
        foreach (Transform tran in t)
        {
            if (tran.name == searchName)
            {
                return tran;
            }

            Transform found = FindChild(tran, searchName);
            if (found != null)
                return found;
        }

        return null;
    }

    /// <summary>
    /// With takeOff or a null prefab this is a removal, and only CollarPendant acts on it by hiding
    /// the collar parent. Equipping needs both a prefab and a found slot parent.
    /// </summary>
    private void Attach(UnityEngine.Object prefab, ESlot eSlot, bool takeOff = false)
    {
        Transform parent = m_slotParent[(int)eSlot];
        if (takeOff) prefab = null;
        if (prefab == null)
        {
            if (eSlot == ESlot.CollarPendant)
            {                
                m_slotParent[(int)ESlot.CollarPendant].gameObject.SetActive(false);
            }
        }
        if (prefab != null && parent != null)
        {
            // A new hat, glasses or neck item replaces the one worn in its slot.
            if (m_Slots[(int)eSlot] != null) UnityEngine.Object.Destroy(m_Slots[(int)eSlot]);
            switch (eSlot)
            {                
                case ESlot.Glasses:
                case ESlot.Hat:
                    // Instantiated at the parent's world pose and then parented, so it keeps that
                    // pose and follows the head from then on.
                    m_Slots[(int)eSlot] = GameObject.Instantiate(prefab, parent.position, parent.rotation) as GameObject;
                    m_Slots[(int)eSlot].transform.parent = parent;
                    break;
                case ESlot.Clothes:
                    // Clothes reuse the renderer on the slot's own mesh object instead of spawning
                    // a new object.
                    SkinnedMeshRenderer targetMeshRendererClothes = m_slotParent[(int)eSlot].transform.GetComponent<SkinnedMeshRenderer>();
                    EquipClothesLogic(targetMeshRendererClothes, prefab, eSlot);
                    break;
                case ESlot.Neck:
                    SkinnedMeshRenderer targetMeshRenderer = m_slotParent[(int)eSlot].transform.GetComponent<SkinnedMeshRenderer>();
                    // The clone is temporary: only its renderer's object is kept, and it is moved
                    // out before the clone is destroyed at the end of this case.
                    GameObject tempObject = GameObject.Instantiate(prefab, parent.position, parent.rotation) as UnityEngine.GameObject;
                    if (targetMeshRenderer != null)
                    {
                        SkinnedMeshRenderer itemRenderer = tempObject.transform.GetComponentInChildren<SkinnedMeshRenderer>();
                        // 设置链接的骨骼  
                        if (itemRenderer != null)
                        {
                            // Remaps by name onto the target's bones, in the item's bone order; an
                            // item bone whose name the target lacks adds nothing. Example: item
                            // bones [Neck, Head] against a target that has both give [target Neck,
                            // target Head].
                            List<Transform> bones = new List<Transform>();
                            foreach (Transform bone in itemRenderer.bones)
                            {
                                foreach (Transform targetBone in targetMeshRenderer.bones)
                                {
                                    if (targetBone.name != bone.name)
                                        continue;
                                    bones.Add(targetBone);
                                    break;
                                }
                            }

                            m_Slots[(int)eSlot] = itemRenderer.gameObject;
                            // Local values are read before reparenting and written back
                            // afterwards, because setting parent keeps the world pose and would
                            // otherwise change them.
                            Vector3 localPos = m_Slots[(int)eSlot].transform.localPosition;
                            Quaternion localRot = m_Slots[(int)eSlot].transform.localRotation;
                            Vector3 localScale = m_Slots[(int)eSlot].transform.localScale;
                            // Moved under the body mesh's parent, so it survives the Destroy of
                            // the clone below.
                            m_Slots[(int)eSlot].transform.parent = m_slotParent[(int)eSlot].parent;
                            m_Slots[(int)eSlot].transform.localPosition = localPos;
                            m_Slots[(int)eSlot].transform.localRotation = localRot;
                            m_Slots[(int)eSlot].transform.localScale = localScale;

                            itemRenderer.bones = bones.ToArray();
                            m_Slots[(int)eSlot].SetActive(true);
                        }
                    }
                    UnityEngine.Object.Destroy(tempObject);
                    break;
                case ESlot.CollarPendant:
                    // The pendant's mesh, bones and materials are copied onto the collar's
                    // renderer, and the clone itself is destroyed afterwards.
                    GameObject pendantObject = GameObject.Instantiate(prefab, parent.position, parent.rotation) as UnityEngine.GameObject;
                    if (pendantObject != null)
                    {
                        // Looks for a child named collar directly under the pendant parent, not
                        // recursively as FindChild does.
                        var neckMeshRenderer = m_slotParent[(int)eSlot].FindChild(default_collarSlot).GetComponent<SkinnedMeshRenderer>();
                        var itemMeshRenderer = pendantObject.transform.GetComponentInChildren<SkinnedMeshRenderer>();

                        if (itemMeshRenderer != null)
                        {
                            var bones = new List<Transform>();
                            for (int i = 0; i < itemMeshRenderer.bones.Length; i++)
                            {
                                for (int j = 0; j < neckMeshRenderer.bones.Length; j++)
                                {
                                    if (neckMeshRenderer.bones[j].name != itemMeshRenderer.bones[i].name)
                                        continue;
                                    bones.Add(neckMeshRenderer.bones[j]);
                                    break;
                                }
                            }

                            neckMeshRenderer.sharedMesh = itemMeshRenderer.sharedMesh;
                            neckMeshRenderer.bones = bones.ToArray();
                            neckMeshRenderer.materials = itemMeshRenderer.materials;
                        }

                        // Shows the collar parent again after an earlier take-off hid it.
                        parent.gameObject.SetActive(true);
                    }
                    UnityEngine.Object.Destroy(pendantObject);
                    break;
            }
        }
    }

    /// <summary>
    /// Coroutine that yields until AssetBundleManager's load finishes. The callback runs only when
    /// the asset comes back non-null as T, so a failed load does nothing and the slot stays as it
    /// was.
    /// </summary>
    IEnumerator AsyncLoadObj<T>(string bundleName, string assetName, Action<T> callback) where T : UnityEngine.Object
    {
        yield return AssetBundleManager.CoroutineLoadAsset(bundleName,
                                                   assetName,
                                                   typeof(T),
                                                   request =>
                                                   {
                                                       T t = request.GetAsset<T>();
                                                       if (t != null)
                                                       {
                                                           if (callback != null) { callback(t); }
                                                       }
                                                   });
    }

    /// <summary>
    /// Holds a copy of the outfit worn before the first clothes change, so taking clothes off
    /// restores it.
    /// </summary>
    private Dictionary<ESlot, SkinnedMeshRenderer> meshDic = new Dictionary<ESlot, SkinnedMeshRenderer>();
    /// <summary>
    /// With isAdditive false, a null prefab restores the outfit saved in meshDic if there is one. A
    /// non-null prefab saves the current outfit the first time and then copies the prefab's mesh
    /// in.
    /// </summary>
    private void EquipClothesLogic(SkinnedMeshRenderer targetMeshRenderer, UnityEngine.Object prefab, ESlot eSlot, bool isAdditive = false)
    {
        if (targetMeshRenderer != null)
        {
            if (prefab == null)
            {
                //当穿脱是衣服，这种情况表示成脱衣服动作
                if (isAdditive)
                {
                    if (m_Slots[(int)eSlot] != null)
                        UnityEngine.Object.Destroy(m_Slots[(int)eSlot]);
                }
                else
                {
                    if (meshDic.ContainsKey(eSlot))
                    {
                        change(targetMeshRenderer, meshDic[eSlot]);
                    }
                }
            }
            else
            {
                //当穿脱是衣服，这种情况表示成穿衣服动作
                if (isAdditive)
                {
                }
                else
                {
                    // An inactive clone of the prefab, used only as a source for change and
                    // destroyed below.
                    var clothesMeshRenderer = copyFromGameObject(prefab);
                    // Saved once, so later changes keep the dog's own outfit to go back to.
                    if (!meshDic.ContainsKey(eSlot))
                        meshDic[eSlot] = copyFromGameObject(targetMeshRenderer.gameObject);
                    if (clothesMeshRenderer != null)
                    {
                        change(targetMeshRenderer, clothesMeshRenderer);
                    }

                    GameObject.Destroy(clothesMeshRenderer.gameObject);
                }
            }
        }
        else
        {
            if (m_Slots[(int)eSlot] != null)
                UnityEngine.Object.Destroy(m_Slots[(int)eSlot]);
        }
    }

    SkinnedMeshRenderer copyFromGameObject(UnityEngine.Object prefab)
    {
        // Clones at the origin and deactivates the clone at once, so it neither shows nor runs.
        // The caller owns the clone: EquipClothesLogic destroys the prefab copies, while copies
        // stored in meshDic stay alive.
        var tempObject = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
        tempObject.SetActive(false);

        SkinnedMeshRenderer renderer = null;
        // Checks the root's renderer first, then GetComponentInChildren; null when neither yields
        // one.
        if (tempObject.transform.GetComponent<SkinnedMeshRenderer>() != null)
        {
            renderer = tempObject.transform.GetComponent<SkinnedMeshRenderer>();
        }
        else if (tempObject.transform.GetComponentInChildren<SkinnedMeshRenderer>() != null)
        {
            renderer = tempObject.transform.GetComponentInChildren<SkinnedMeshRenderer>();
        }

        return renderer;
    }

    /// <summary>
    /// Makes meshTo draw meshFrom's mesh while skinned to meshTo's own skeleton; a null meshFrom
    /// leaves meshTo untouched.
    /// </summary>
    void change(SkinnedMeshRenderer meshTo, SkinnedMeshRenderer meshFrom)
    {
        if (meshFrom != null)
        {
            // Same name matching as in Attach: meshFrom's bone order, each entry taken from
            // meshTo's bones.
            var bones = new List<Transform>();
            for (int i = 0; i < meshFrom.bones.Length; i++)
            {
                for (int j = 0; j < meshTo.bones.Length; j++)
                {
                    if (meshTo.bones[j].name != meshFrom.bones[i].name)
                        continue;
                    bones.Add(meshTo.bones[j]);
                    break;
                }
            }

            meshTo.sharedMesh = meshFrom.sharedMesh;
            meshTo.bones = bones.ToArray();
           
            // Only the first two shared materials are copied, clothes at index 0 and eyes at index
            // 1, so meshFrom needs at least two. Any further materials on meshTo are dropped
            // because the new array has length 2.
            Material[] newmaterials = new Material[(int)EMaterials.MaxMatCount];
            newmaterials[(int)EMaterials.ClothesMatIndex] = meshFrom.sharedMaterials[(int)EMaterials.ClothesMatIndex];
            newmaterials[(int)EMaterials.EyesMatIndex] = meshFrom.sharedMaterials[(int)EMaterials.EyesMatIndex];
            meshTo.sharedMaterials = newmaterials;            
        }
    }

    /// <summary>  
    /// 替换部件到对应的部位  
    /// </summary>  
    public void Replace(ESlot slot, EquipLib.IEquipVO itemvo, bool takeOff = false)
    {
        // Only a non-None slot with a non-null item does anything; a null item is ignored without
        // a warning.
        if (slot != ESlot.None)
        {            
            if (itemvo != null)
            {
                if (!takeOff)
                {
                    // Here takeOff is always false, so the loaded prefab reaches Attach as an
                    // equip.
                    takeOn(itemvo,slot, takeOff);
                }
                else
                {
                    //这种情况表示脱衣服
                    toTakeOff(null, slot,takeOff);                    
                }
            }
        }
        else if (itemvo != null)
        {
            Debug.LogWarning("Can't equip \"" + itemvo.name9 + "\" because it doesn't specify an item slot");
        }      
    }

    void takeOn(EquipLib.IEquipVO itemvo, ESlot eSlot, bool takeOff = false)
    {
        // Loading is asynchronous, so equips are applied in the order their assets finish loading,
        // not the order of calls; a take-off of the slot during the load cancels this equip.
        int takeOffCount = m_TakeOffCount[(int)eSlot];
        // Example: the count is 0 at this call, and an Unequip of the slot raises it to 1 before
        // the bundle loads; the callback sees 0 != 1 and skips Attach. An equip started after that
        // take-off snapshots 1 and still applies.
        AssetBundleManager.StartCoroutine(this.AsyncLoadObj<UnityEngine.GameObject>(itemvo.bundle, itemvo.prefab, (obj) =>
        {               
            if (takeOffCount == m_TakeOffCount[(int)eSlot])
                Attach(obj, eSlot, takeOff);
        }));
    }

    /// <summary>
    /// Runs at once, without loading. The counter is raised first, so any equip of this slot still
    /// loading is dropped. Hat, glasses and neck destroy their object, clothes restore the saved
    /// outfit, and the pendant is hidden.
    /// </summary>
    void toTakeOff(UnityEngine.Object prefab, ESlot eSlot,bool takeOff = true)
    {
        //当需要脱掉的为空
        if (prefab == null && takeOff)
        {
            m_TakeOffCount[(int)eSlot]++;
            switch (eSlot)
            {
                case ESlot.Glasses:
                case ESlot.Hat:
                    if (m_Slots[(int)eSlot] != null)
                        UnityEngine.Object.Destroy(m_Slots[(int)eSlot]);
                    break;
                case ESlot.Clothes:
                    // If the clothes were never changed, meshDic holds no saved outfit and
                    // restoring does nothing.
                    SkinnedMeshRenderer targetMeshRendererClothes = m_slotParent[(int)eSlot].transform.GetComponent<SkinnedMeshRenderer>();
                    if (targetMeshRendererClothes != null)
                    {
                        EquipClothesLogic(targetMeshRendererClothes, prefab, eSlot);
                    }
                    break;
                case ESlot.Neck:
                    if (m_Slots[(int)eSlot] != null)
                        UnityEngine.Object.Destroy(m_Slots[(int)eSlot]);
                    break;
                case ESlot.CollarPendant:
                    // The pendant lives in the collar's renderer; Attach's removal path hides it.
                    Attach(prefab, eSlot, takeOff);
                    break;
            }
        }
    }

    /// <summary>  
    /// 装备装备  
    /// </summary>  
    /// <param name="itemvo"></param>  
    public void EquipOn(EquipLib.IEquipVO itemvo)
    {
        // 检查装备装备  
        if (itemvo != null )
        {
            // 尝试装备  
            if (itemvo != null)
                this.Replace((ESlot)itemvo.type, itemvo);
            else
                UnityEngine.Debug.LogWarning("Can't resolve the item ID of " + itemvo.id);
        }
    }

    /// <summary>  
    /// 脱下装备  
    /// </summary>  
    public void Unequip(EquipLib.IEquipVO itemvo)
    {
        // 检测是否存在指定部位的装备  
        if (itemvo != null)
        {
            // 脱下装备  
            this.Replace((ESlot)itemvo.type, itemvo, true);
        }
    }

}
