/*
 * Plain classes that carry server answers, with each public field tied through NetworkKey to the
 * parameter key it is read from. NetworkDataContract<T>.Deserialize walks these public instance
 * fields and copies a parameter only when the boxed value is an instance of the field's type. Key
 * numbers and field types therefore have to match what the server sends exactly. Keys start at 1
 * in every contract here, and any field that gets no matching value keeps its default.
 */
using System;
using Hope.Common.Code;
using MongoDB.Bson;

namespace Hope.Common.Protocol
{
    public class FundItemContract
    {
        /// <summary>
        /// Only a boxed byte can fill this field: an int 3 sent under key 1 fails IsInstanceOfType,
        /// so Id stays 0.
        /// </summary>
        [NetworkKey(1)] public byte Id;
        [NetworkKey(2)] public int Price;
        [NetworkKey(3)] public int MonthRate;
        [NetworkKey(4)] public int DayReturn;
        [NetworkKey(5)] public int MonthReturn;
        [NetworkKey(6)] public int RemainAmount;
        [NetworkKey(7)] public int PendingAmount;
        [NetworkKey(8)] public int Profit;
        [NetworkKey(9)] public string Name;
        [NetworkKey(10)] public bool Active;
    }

    public class ShopItemContract
    {
        [NetworkKey(1)] public short ShopItemId;
        [NetworkKey(2)] public int PropId;
        [NetworkKey(3)] public byte Order;
        [NetworkKey(4)] public int Price;
        /// <summary>
        /// Filled only when the value under key 5 is already of the CurrencyTypeCode type; a plain
        /// number of another type is skipped by the type check.
        /// </summary>
        [NetworkKey(5)] public CurrencyTypeCode CurrencyType;
        [NetworkKey(6)] public ShopQuotaType ShopQuotaType;
        [NetworkKey(7)] public int QuotaValue;
        [NetworkKey(8)] public int RemainAmount;
    }

    public class AchievementItemContract
    {
        [NetworkKey(1)] public int Id;
        [NetworkKey(2)] public string Desc;
        [NetworkKey(3)] public int MyAmount;
        [NetworkKey(4)] public int TargetAmount;
        [NetworkKey(5)] public bool IsReceived;
        [NetworkKey(6)] public byte Type;
    }

    public class HighLadderRaceEntityContract
    {
        /// <summary>
        /// Lower-case names are read the same way as the others, since Deserialize matches on the
        /// key number and the field type, never on the name.
        /// </summary>
        [NetworkKey(1)] public int rank;
        [NetworkKey(2)] public int score;
        [NetworkKey(3)] public string actorName;
        [NetworkKey(4)] public string serverName;
        [NetworkKey(5)] public byte sectionId;
    }

    public class HighLadderBattleLogContract
    {
        [NetworkKey(1)] public int Level;
        [NetworkKey(2)] public int Stage;
        [NetworkKey(3)] public SectionEnum Section;
        /// <summary>
        /// Needs a DateTime value; a string or a tick count under key 4 leaves CreatedAt at
        /// default(DateTime).
        /// </summary>
        [NetworkKey(4)] public DateTime CreatedAt;
        [NetworkKey(5)] public string PlayerName;
        [NetworkKey(6)] public string ServerName;
        /// <summary>
        /// Key 7 must hold a MongoDB ObjectId; any other value leaves BattleId at its default.
        /// </summary>
        [NetworkKey(7)] public ObjectId BattleId;
        [NetworkKey(8)] public bool IsWin;
    }

    public class KingBattleAnimalContract
    {
        [NetworkKey(1)] public ObjectId Id;
        [NetworkKey(2)] public short AnimalType;
        [NetworkKey(3)] public string Name;
        [NetworkKey(4)] public byte Star;
        [NetworkKey(5)] public int Power;
    }

    public class KingBattleMarchContract
    {
        [NetworkKey(1)] public ObjectId Id;
        [NetworkKey(2)] public string OwnerName;
        [NetworkKey(3)] public string FactionName;
        [NetworkKey(4)] public int Second;
        [NetworkKey(5)] public int AnimalAmount;
        [NetworkKey(6)] public int TotalPower;
        [NetworkKey(7)] public KingBattleStatus Status;
        [NetworkKey(8)] public bool IsGroup;
    }

    public class KingBattleLogContract
    {
        [NetworkKey(1)] public ObjectId BattleId;
        [NetworkKey(2)] public DateTime CreatedAt;
        [NetworkKey(3)] public bool RedWin;
        [NetworkKey(4)] public string BlueFactionName;
        [NetworkKey(5)] public string RedFactionName;
        [NetworkKey(6)] public int BlueAllPower;
        [NetworkKey(7)] public int RedAllPower;
        [NetworkKey(8)] public int BlueLosePower;
        [NetworkKey(9)] public int RedLosePower;
        [NetworkKey(10)] public int BlueLoseAnimalAmount;
        [NetworkKey(11)] public int RedLoseAnimalAmount;
        [NetworkKey(12)] public int BlueAllAnimalAmount;
        /// <summary>
        /// Keys 6 to 13 pair blue and red values. Swapping two key numbers would fill the other
        /// side's field without any error, because Deserialize checks only the type.
        /// </summary>
        [NetworkKey(13)] public int RedAllAnimalAmount;
    }

    public class KingRankItemContract
    {
        /// <summary>
        /// Deserialize walks the fields and not the parameters, so any extra keys the server sends
        /// beyond these three are ignored.
        /// </summary>
        [NetworkKey(1)] public int Second;
        [NetworkKey(2)] public string FactionName;
        [NetworkKey(3)] public bool Active;
    }
}
