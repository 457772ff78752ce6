/*
 * Holds one country's descriptive data and its indicator, factor and attribute values as a
 * ScriptableObject asset. Unity does not serialize dictionaries, so each dictionary is mirrored by
 * a parallel key list and value list. OnBeforeSerialize copies the dictionaries into the lists,
 * and OnAfterDeserialize builds new dictionaries from them. The canvases read the dictionaries,
 * and any edit made directly to the lists is replaced by the dictionary contents at the next
 * serialization.
 */
using System;
using System.Collections.Generic;
using MivoRia.Data;
using MivoRia.DataPod.Factor;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace MivoRia.Country
{
    [CreateAssetMenu(fileName = "Data", menuName = "Calnoro/MivoRia/CountryData", order = 1)]
    public class Country : ScriptableObject, ISerializationCallbackReceiver
    {
        public string code;
        public string countryName;
        public string region;
        public string capital;
        public Color countryColor1 = Color.white;
        public Color countryColor2 = Color.white;
        public Color countryColor3 = Color.white;
        public AssetReferenceTexture2D texture1AssetRef;
        public AssetReferenceTexture2D texture2AssetRef;
        public AssetReferenceTexture2D texture3AssetRef;
        public AssetReferenceTexture2D texture4AssetRef;
        public AssetReferenceTexture2D texture5AssetRef;
        public AssetReferenceTexture2D texture6AssetRef;
        public string surfaceArea;

        [TextArea(5, 10)]
        public string intro;

        /// <summary>
        /// Keyed by an Indicator's apiName, the key IndicatorDataCanvas uses to find a series.
        /// </summary>
        public IDictionary<string, IndicatorInstance> indicators = new Dictionary<string, IndicatorInstance>();
        /// <summary>
        /// Keyed by Factor.id and read by FactorDataCanvas, as attributes is keyed by Attribute.id.
        /// </summary>
        public IDictionary<int, FactorInstance> factors = new Dictionary<int, FactorInstance>();
        public IDictionary<int, AttributeInstance> attributes = new Dictionary<int, AttributeInstance>();
        /// <summary>
        /// Stored mirror of indicators: the key at index i pairs with the value at the same index
        /// in indicatorValues.
        /// </summary>
        public List<string> indicatorKeys = new List<string>();
        public List<IndicatorInstance> indicatorValues = new List<IndicatorInstance>();
        public List<int> factorKeys = new List<int>();
        public List<FactorInstance> factorValues = new List<FactorInstance>();
        public List<int> attributeKeys = new List<int>();
        public List<AttributeInstance> attributeValues = new List<AttributeInstance>();

        public void OnBeforeSerialize()
        {
            SerializeDictionary();
        }

        public void OnAfterDeserialize()
        {
            DeserializeDictionary();
        }

        /// <summary>
        /// Each list is cleared before refilling so repeated saves don't append duplicates, and key
        /// and value are added in the same step to keep indexes aligned.
        /// </summary>
        private void SerializeDictionary()
        {
            indicatorKeys.Clear();
            indicatorValues.Clear();

            foreach (var kvp in indicators)
            {
                indicatorKeys.Add(kvp.Key);
                indicatorValues.Add(kvp.Value);
            }

            factorKeys.Clear();
            factorValues.Clear();

            foreach (var kvp in factors)
            {
                factorKeys.Add(kvp.Key);
                factorValues.Add(kvp.Value);
            }

            attributeKeys.Clear();
            attributeValues.Clear();

            foreach (var kvp in attributes)
            {
                attributeKeys.Add(kvp.Key);
                attributeValues.Add(kvp.Value);
            }
        }

        /// <summary>
        /// Each dictionary is replaced, not cleared, and entries are paired only up to the shorter
        /// list, so an unmatched extra key or value is dropped; a repeated key makes Dictionary.Add
        /// throw.
        /// </summary>
        private void DeserializeDictionary()
        {
            indicators = new Dictionary<string, IndicatorInstance>();

            for (int i = 0; i != Math.Min(indicatorKeys.Count, indicatorValues.Count); i++)
            {
                indicators.Add(indicatorKeys[i], indicatorValues[i]);
            }

            factors = new Dictionary<int, FactorInstance>();

            for (int i = 0; i != Math.Min(factorKeys.Count, factorValues.Count); i++)
            {
                factors.Add(factorKeys[i], factorValues[i]);
            }

            attributes = new Dictionary<int, AttributeInstance>();

            for (int i = 0; i != Math.Min(attributeKeys.Count, attributeValues.Count); i++)
            {
                attributes.Add(attributeKeys[i], attributeValues[i]);
            }
        }
    }
}
