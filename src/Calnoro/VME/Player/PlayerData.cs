using MivoRia.Country;
using UnityEngine;

namespace Calnoro.VME.Player
{
    /// <summary>
    /// Its constructor is protected so that only the Singleton base creates it.
    /// </summary>
    public class PlayerData : Singleton<PlayerData>
    {
        //Singleton: Player Data
        //contains variables related to the player

        public Country currentCountry;

        /// <summary>
        /// The location this player starts the experience. E.g. "reception"
        /// </summary>
        public string startingPosition = "";

        protected PlayerData () {} // guarantee this will be always a singleton only - can't use the constructor!
    }
}
