/*
 * A country's score and rank for one attribute, kept as strings.
 */
using System;

namespace MivoRia.DataPod.Factor
{
    [Serializable]
    public class AttributeInstance
    {
        public Attribute attribute;

        public string score;
        public string rank;
    }
}
