/*
 * A country's score and rank for one factor, held as strings.
 */
using System;

namespace MivoRia.DataPod.Factor
{
    [Serializable]
    public class FactorInstance
    {
        public MivoRia.DataPod.Factor.Factor factor;

        public string score;
        public string rank;
    }
}
