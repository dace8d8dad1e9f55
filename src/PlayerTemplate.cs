/*
 * Data shape holding skill levels and item counts keyed by name, plus a list of integer spawn
 * positions; every collection starts empty rather than null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace vhsc;

[PublicAPI]
public class PlayerTemplate
{
    [PublicAPI]
    public class Position
    {
        public int x { get; set; }
        public int y { get; set; }
        public int z { get; set; }
    }

    public Dictionary<string, float> skills { get; set; } = new();
    public Dictionary<string, int> items { get; set; } = new();
    public List<Position> spawn { get; set; } = new();
}
