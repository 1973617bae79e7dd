using System.IO.Ports;

namespace TurnStileAPI
{
    public enum PassMode{AlwaysClosed=1, AlwaysOpen=2, Controlled=3}

  
}
