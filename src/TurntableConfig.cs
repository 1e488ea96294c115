/*
 * An asset created from the editor menu that holds the turntable's reward entries and probability
 * tables as serializable lists.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TurntableConfig", menuName = "CreateTurntableConfig")]
public class TurntableConfig : ScriptableObject
{
    [System.Serializable]
    public struct ConfigItem
    {
        /// <summary>
        /// Each entry pairs an id and an order with a reward kind and amount.
        /// </summary>
        public int Id;
        public ConfigTypeItem configType;
        public int Order;
    }
    [System.Serializable]
    public struct ConfigTypeItem
    {
        public TurntableType type;
        public int value;
    }

    [System.Serializable]
    public struct DiamondClass
    {
        public int Id;
        public int Diamond;
        public int Order;
    }

    [System.Serializable]
    public struct Probability
    {
        /// <summary>
        /// Each table lists item ids with an integer probability value.
        /// </summary>
        public List<ProbabilityItem> ProbabilityList;
    }

    [System.Serializable]
    public struct ProbabilityItem
    {
        public int Id;
        public int Probability;
    }

    public List<ConfigItem> m_DiamondList = new List<ConfigItem>();

    public List<Probability> m_ProbabilityList = new List<Probability>();
    
    public enum TurntableType
    {
        Weapon,
        Gold
    }
}
