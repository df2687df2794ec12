/*
 * Hotel configuration asset plus the string-keyed item-type values that look it up. ItemType wraps
 * a key, compares by key alone, and resolves its prefab and icon through HotelConfig.Instance.
 * That property lazily caches the hotel of the current LevelController. ItemTypeMask is a growable
 * set of keys. The asset maps item keys to a prefab and icon, suite keys to prefabs, and hint keys
 * to sprites.
 */
namespace EvbeRo.Game {
    using System;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;
    using EvbeRo.UI;
    using UnityEngine;

    [Serializable]
    public struct ItemType {
        public string key;
        
        public static bool operator ==(ItemType it1, ItemType it2) {
            return it1.key == it2.key;
        }

        public static bool operator !=(ItemType it1, ItemType it2) {
            return it1.key != it2.key;
        }

        public override bool Equals(object obj) {
            if (!(obj is ItemType)) { return false; }
            return key == ((ItemType)obj).key;
        }

        /// <summary>
        /// Null keys hash to 0, which agrees with Equals, since two null keys compare equal.
        /// </summary>
        public override int GetHashCode() {
            if (key == null) {
                return 0;
            }
            return key.GetHashCode();
        }

        /// <summary>
        /// Gives null for a null key, when no hotel is available, or when the key is not listed.
        /// </summary>
        public static implicit operator GameObject(ItemType itemType) {
            if (itemType.key == null) {
                return null;
            }
            if (!HotelConfig.Instance || !HotelConfig.Instance.itemTypes.ContainsKey(itemType.key)) { 
                return null;
            }
            return HotelConfig.Instance.itemTypes[itemType.key].prefab;
        }
        
        public static implicit operator string(ItemType itemType) {
            return itemType.key;
        }
        
        public static implicit operator ItemType(string key) {
            return new ItemType(key);
        }

        public ItemType(string key) {
            this.key = key;
        }

        public Sprite Icon {
            get {
                if (key == null) {
                    return null;
                }
                if (!HotelConfig.Instance || !HotelConfig.Instance.itemTypes.ContainsKey(key)) {
                    return null;
                }
                return HotelConfig.Instance.itemTypes[key].icon;
            }
        }
    }
    
    [Serializable]
    public struct ItemTypeMask {
        public string[] keys;

        public bool Contains(ItemType it) {
            // Linear search over keys; the array must be non-null, because FindIndex throws on a
            // null array.
            return Array.FindIndex(keys, key => key == it.key) >= 0;
        }

        public void Add(ItemType it) {
            if (!Contains(it)) {
                // Grows the array by one element per new key; keys already present are skipped, so
                // Add never creates duplicates.
                Array.Resize(ref keys, keys.Length + 1);
                keys[keys.Length - 1] = it.key;
            }
        }

        public void Clear() {
            Array.Resize(ref keys, 0);
        }
    }
    
    [CreateAssetMenu(fileName = "New Hotel", menuName = "Hotel/New Hotel", order = 1)]
    public class HotelConfig : ScriptableObject {
        [Serializable]
        public struct ItemTypeData {
            public GameObject prefab;
            public Sprite icon;
        }
        
        private static HotelConfig _Instance;
        public static HotelConfig Instance {
            get {
                // Only a null cache triggers a lookup; if no LevelController exists, the getter
                // returns null and tries again on the next call.
                if (_Instance == null) {
                    var levelController = CommonStarter<LevelController>.Instance;
                    if (levelController != null) {
                        _Instance = levelController.hotel;
                    }
                }

                return _Instance;
            }
        }

        [Serializable]
        public class TypeDictionary : SerializableDictionary<string, GameObject> { }
        [Serializable]
        public class ItemTypeDictionary : SerializableDictionary<string, ItemTypeData> { }
        [Serializable]
        public class CustomHintDictionary : SerializableDictionary<string, Sprite> { }

        [SerializableDictionary]
        public ItemTypeDictionary itemTypes;

        [SerializableDictionary]
        public TypeDictionary suiteTypes;

        [SerializableDictionary]
        public CustomHintDictionary customHints;

        public GameObject guestBase;

        public OrderAsset[] banishOrders;
    }
}
