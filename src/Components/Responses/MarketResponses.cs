using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hope.Common.Code;
using MongoDB.Bson;

namespace Components.Responses
{
    /// <summary>The market's reply with the player's listings (key 1), each a Dictionary&lt;byte, object&gt;.</summary>
    public class ListSellerOnSaleItemsResponse
    {
        public List<Dictionary<byte, object>> ItemList { get; }

        public ListSellerOnSaleItemsResponse(Dictionary<byte, object> parameters)
        {
            GameUtils.TryReadDic(parameters, 1, out IList list);
            ItemList = list?.Cast<Dictionary<byte, object>>().ToList() ?? new List<Dictionary<byte, object>>();
        }
    }

    /// <summary>The market's reply to a relisting: the listing's id (key 1).</summary>
    public class ReSellToMarketResponse
    {
        public ObjectId Id { get; }

        public ReSellToMarketResponse(Dictionary<byte, object> parameters)
        {
            GameUtils.TryReadDic(parameters, 1, out ObjectId id);
            Id = id;
        }
    }

    /// <summary>The market's reply to a retrieval: the listing's id (key 1).</summary>
    public class RetrieveFromMarketResponse
    {
        public ObjectId Id { get; }

        public RetrieveFromMarketResponse(Dictionary<byte, object> parameters)
        {
            GameUtils.TryReadDic(parameters, 1, out ObjectId id);
            Id = id;
        }
    }
}
