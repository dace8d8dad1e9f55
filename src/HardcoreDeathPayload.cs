/*
 * Plain settable data classes for one character's death report, serialized to JSON by fastJSON and
 * posted by HardcoreApiClient. HardcoreDeathPayload is the root; it nests the PlayerStats
 * counters, the DeathLocation coordinates and the DiscoveryStats counts.
 */
using System;
using System.Collections.Generic;

namespace vhsc
{
    public sealed class HardcoreDeathPayload
    {
        public string PlayerId { get; set; } = string.Empty;
        public string CharacterName { get; set; } = string.Empty;
        public string ServerName { get; set; } = string.Empty;
        public string WorldName { get; set; } = string.Empty;
        /// <summary>
        /// This has no initializer, so an unset time stays DateTime.MinValue.
        /// </summary>
        public DateTime DeathTimeUtc { get; set; }
        /// <summary>
        /// Unlike Stats and Discovery, this has no initializer and is null until a caller assigns
        /// one.
        /// </summary>
        public DeathLocation Location { get; set; }
        public PlayerStats Stats { get; set; } = new();
        /// <summary>
        /// Skill values keyed by name, starting as an empty dictionary.
        /// </summary>
        public Dictionary<string, float> Skills { get; set; } = new();
        public DiscoveryStats Discovery { get; set; } = new();
        /// <summary>
        /// Both login times stay null unless set.
        /// </summary>
        public DateTime? FirstLoginUtc { get; set; }
        public DateTime? LastLoginUtc { get; set; }
    }

    /// <summary>
    /// Each counter is a float and defaults to 0.
    /// </summary>
    public sealed class PlayerStats
    {
        public float EnemyKills { get; set; }
        public float Deaths { get; set; }
        public float PlayerKills { get; set; }
        public float EnemyHits { get; set; }
        public float HitsTaken { get; set; }
        public float ArrowsShot { get; set; }
        public float Crafts { get; set; }
        public float Builds { get; set; }
        public float DistanceWalk { get; set; }
        public float DistanceRun { get; set; }
        public float DistanceSail { get; set; }
        public float Jumps { get; set; }
        public float Mines { get; set; }
        public float TreesCut { get; set; }
        public float Beers { get; set; }
        public float TimeInBase { get; set; }
        public float TimeOutOfBase { get; set; }
    }

    public sealed class DeathLocation
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    public sealed class DiscoveryStats
    {
        public int KnownRecipes { get; set; }
        public int KnownMaterials { get; set; }
        public int KnownStations { get; set; }
        public int UniqueTrophies { get; set; }
        public int KnownBiomes { get; set; }
    }
}
