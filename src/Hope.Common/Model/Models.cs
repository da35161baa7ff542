using Hope.Common.Protocol;

namespace Hope.Common.Model
{
    /// <summary>A place in the battle formation.</summary>
    public enum CombatSeat : byte
    {
        前排,
        中排,
        后排,
    }

    public enum BattleInstructionType : byte
    {
        Common,
        Skill,
    }

    /// <summary>The player's balances, read from the currency sub-event.</summary>
    public class CurrencyEntity
    {
        [NetworkKey(1)] public int Crystal;
        [NetworkKey(2)] public int Silver;
        [NetworkKey(3)] public int Power;
        [NetworkKey(4)] public int Contribution;
        [NetworkKey(5)] public int FactionBattleScore;
        [NetworkKey(6)] public int ryxz;
    }

    /// <summary>A prop id with an amount.</summary>
    public class IntIntItem
    {
        public int Id;
        public int V;
    }
}
