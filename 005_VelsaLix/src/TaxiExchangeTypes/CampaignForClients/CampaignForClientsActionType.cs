/*
 * Serializable campaign action kind: Discount (0) or Sum (1).
 */
using System;

namespace TaxiExchangeTypes.CampaignForClients
{
    [Serializable]
    public enum CampaignForClientsActionType
    {
        Discount = 0,
        Sum = 1
    }
}
