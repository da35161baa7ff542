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

    /// <summary>A market reply about one listing: its id (key 1).</summary>
    public abstract class MarketListingResponse
    {
        public ObjectId Id { get; }

        protected MarketListingResponse(Dictionary<byte, object> parameters)
        {
            GameUtils.TryReadDic(parameters, 1, out ObjectId id);
            Id = id;
        }
    }

    /// <summary>The market's reply to a relisting.</summary>
    public class ReSellToMarketResponse : MarketListingResponse
    {
        public ReSellToMarketResponse(Dictionary<byte, object> parameters) : base(parameters)
        {
        }
    }

    /// <summary>The market's reply to a retrieval.</summary>
    public class RetrieveFromMarketResponse : MarketListingResponse
    {
        public RetrieveFromMarketResponse(Dictionary<byte, object> parameters) : base(parameters)
        {
        }
    }
}
