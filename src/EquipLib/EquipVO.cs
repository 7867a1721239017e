/*
 * Holds one item for Equip as plain settable properties. The tests show how they are read: type
 * carries an ESlot value cast to int, bundle and prefab name the asset to load, and name9 is the
 * name that appears in the message for an item without a slot.
 */
namespace EquipLib
{
    /// <summary>
    /// The item record that the game creates and hands to Equip.
    /// </summary>
    public class EquipVO : IEquipVO
    {
        public int id { get; set; }
        /// <summary>
        /// Holds the slot as an int, so a value outside ESlot can be stored here.
        /// </summary>
        public int type { get; set; }
        public int attr26 { get; set; }
        public int attr27 { get; set; }
        public int attr28 { get; set; }
        public int attr29 { get; set; }
        public int attr30 { get; set; }
        public int attr31 { get; set; }
        public int attr32 { get; set; }
        public int attr33 { get; set; }
        public int attr34 { get; set; }
        public int attr35 { get; set; }
        public int attr36 { get; set; }
        public int attr37 { get; set; }
        public string bundle { get; set; }
        public string prefab { get; set; }
        public string icon { get; set; }
        public string name9 { get; set; }
        public string desc9 { get; set; }
    }
}
