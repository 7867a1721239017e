namespace EquipLib
{
    /// <summary>
    /// Item record; type holds an ESlot value, and bundle and prefab name the asset loaded when
    /// equipping.
    /// </summary>
    public interface IEquipVO
    {        
        int id { get; set; }

        /// <summary>
        /// 装备类型，穿装备的部位
        /// </summary>
        int type { get; set; }

        /// <summary>
        /// 性别差异化，        sex_differentiation   0 通用  1 男  2 女
        /// </summary>
        int attr26 { get; set; }

        /// <summary>
        /// 非负极化，          neg_posterization     0 有负  1 非负1   2 非负2
        /// </summary>
        int attr27 { get; set; }

        /// <summary>
        /// 碰撞体形状，        collider_shape        对应碰撞体部件的形状：0 圆柱体Cylinder  1 方体Cube  2 小球Ball  -1代表未设定
        /// </summary>
        int attr28 { get; set; }

        /// <summary>
        /// X坐标偏移           center_x              碰撞体部件的中心点根据真实坐标系（右下后）做出的偏移
        /// </summary>
        int attr29 { get; set; }

        /// <summary>
        /// Y坐标偏移           center_y              碰撞体部件的中心点根据真实坐标系（右下后）做出的偏移
        /// </summary>
        int attr30 { get; set; }

        /// <summary>
        /// Z坐标偏移           center_z              碰撞体部件的中心点根据真实坐标系（右下后）做出的偏移
        /// </summary>
        int attr31 { get; set; }

        /// <summary>
        /// 球或圆柱半径        rad                   球坐标的半径，不需要半径和长度时填0，与x碰撞体宽度轴对应
        /// </summary>
        int attr32 { get; set; }

        /// <summary>
        /// 碰撞体长度/高度     len                   圆柱坐标的高度 与y碰撞体高度轴对应
        /// </summary>
        int attr33 { get; set; }

        /// <summary>
        /// 碰撞体宽度          wid                   根据真实坐标系（右下后）偏移z深度轴 不需要宽度时填0
        /// </summary>
        int attr34 { get; set; }

        /// <summary>
        /// 替换mesh最近邻点距离
        /// </summary>
        int attr35 { get; set; }

        /// <summary>
        /// 交付时间
        /// </summary>
        int attr36 { get; set; }

        /// <summary>
        /// 道具模型制作进度
        /// </summary>
        int attr37 { get; set; }

        /// <summary>
        /// Asset bundle name passed to AssetBundleManager together with prefab as the asset name.
        /// </summary>
        string bundle { get; set; }
        string prefab { get; set; }
        string icon { get; set; }
        /// <summary>
        /// Shown only in the warning for an item without a slot.
        /// </summary>
        string name9 { get; set; }
        string desc9 { get; set; }
    }
}
