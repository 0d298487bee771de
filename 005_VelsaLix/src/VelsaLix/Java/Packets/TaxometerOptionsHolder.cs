/*
 * Moves taxometer pricing options between a TaxometerOptions object and sub-packets. An instance
 * wraps one options object, and GetTaxometerSubPackets appends its values to a caller's list. The
 * static UpdateTaxometerOptionsHolder goes the other way, applying a single sub-packet to any
 * options object. Integers travel as 32-bit sub-packets, enums as one byte, doubles as their
 * 64-bit bit pattern and the tariff name as a string. Both methods must agree on every code,
 * because the reader throws on any code it does not list.
 */
namespace VelsaLix.Java.Packets
{
    using System;
    using System.Collections.Generic;
    using TaxiExchangeTypes.Pricing;
    using TaxiExchangeTypes.Pricing.Tariffs;
    using Communications.Sockets.Packets;
    using GlobalTypes;
    
    /// <summary>
    /// Отвечает за вытаскивание параметров таксометра в байты и из байт в таксометр.
    /// </summary>
    public class TaxometerOptionsHolder
    {
        /// <summary>
        /// Source of every value written by GetTaxometerSubPackets; this class only reads it.
        /// </summary>
        private TaxometerOptions taxometerOptions;
        public TaxometerOptionsHolder(TaxometerOptions taxometerOptions)
        {
            this.taxometerOptions = taxometerOptions;
        }

        /// <summary>
        /// Appends to the given list without clearing it. It always writes 23 sub-packets in a
        /// fixed order, plus up to two more for calculate mode and the distance start delay.
        /// </summary>
        public void GetTaxometerSubPackets(List<byte[]> data)
        {
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_MIN_PRICE, taxometerOptions.PriceMinimal));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_FREE_FIRST_MINUTES, taxometerOptions.FirstFreeMinutes));
            // Mixed is never sent. The reader leaves CalculateMode untouched when this code
            // is absent, so the receiving object must already hold Mixed by default.
            if (taxometerOptions.CalculateMode != TaxometerCalculateMode.Mixed)
            {
                data.Add(PacketUtils.CreateSubPacketByte(PacketContent.SUB_PACKET_ORDER_CALCULATE_MODE, (byte)taxometerOptions.CalculateMode));
            }
            // Only positive delays are written. For 0 or a negative value nothing is sent, and the
            // reader leaves the receiver's current value in place.
            if (taxometerOptions.StartCalculateDistanceAfterTimeSec > 0)
            {
                data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_START_CALCULATE_DISTANCE_AFTER_TIME_SEC, taxometerOptions.StartCalculateDistanceAfterTimeSec));
            }
            // Codes 4097, 4098 and 4099 are written as literal numbers, and the reader's cases use
            // the same numbers, so a change on one side needs the same change on the other.
            data.Add(PacketUtils.CreateSubPacketInt32(4097, taxometerOptions.PriceKm));
            data.Add(PacketUtils.CreateSubPacketInt32(4098, taxometerOptions.ForEachKm));
            data.Add(PacketUtils.CreateSubPacketInt32(4099, taxometerOptions.PriceMinutes));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_FOREACHMINUTE, taxometerOptions.ForEachMinute));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_AVGVELOCITYFORTIME, taxometerOptions.AvgVelocityForTime));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_AVGVELOCITYFORTIMEINTERVAL, taxometerOptions.AvgVelocityForTimeIntervalSec));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_AVGVELOCITYFORKM, taxometerOptions.AvgVelocityForKm));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_AVGVELOCITYFORKMINTERVAL, taxometerOptions.AvgVelocityForKmIntervalSec));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_IDLEPRICE, taxometerOptions.IdlePrice));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_IDLEFOREACHMINUTE, taxometerOptions.IdleForEachMinute));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_FALLINTERVAL, taxometerOptions.FallInterval));
            // The rounding type enum is narrowed to a byte here and cast back to RuleType when
            // read.
            data.Add(PacketUtils.CreateSubPacketByte(PacketContent.SUB_PACKET_ORDER_ROUNDTYPELASTMINUITE, (byte)taxometerOptions.RoundTypeLastMinuite));
            // The double is sent as its raw 64-bit pattern through DoubleToInt64Bits and read back
            // with ExtractDouble, not with an integer reader. The other two rounding values work
            // the same way.
            data.Add(PacketUtils.CreateSubPacketInt64(PacketContent.SUB_PACKET_ORDER_ROUNDLASTMINUITE, PacketUtils.DoubleToInt64Bits(taxometerOptions.RoundLastMinuite)));
            data.Add(PacketUtils.CreateSubPacketByte(PacketContent.SUB_PACKET_ORDER_ROUNDTYPELASTKM, (byte)taxometerOptions.RoundTypeLastKm));
            data.Add(PacketUtils.CreateSubPacketInt64(PacketContent.SUB_PACKET_ORDER_ROUNDLASTKM, PacketUtils.DoubleToInt64Bits(taxometerOptions.RoundLastKm)));
            data.Add(PacketUtils.CreateSubPacketByte(PacketContent.SUB_PACKET_ORDER_ROUNDTYPEPRICE, (byte)taxometerOptions.RoundTypePrice));
            data.Add(PacketUtils.CreateSubPacketInt64(PacketContent.SUB_PACKET_ORDER_ROUNDPRICE, PacketUtils.DoubleToInt64Bits(taxometerOptions.RoundPrice)));
            data.Add(PacketUtils.CreateSubPacketByte(PacketContent.SUB_PACKET_ORDER_CALC_TYPE, (byte)taxometerOptions.CalcType));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_INCLUDE_KM, taxometerOptions.IncludedIntervalKm));
            data.Add(PacketUtils.CreateSubPacketInt32(PacketContent.SUB_PACKET_ORDER_INCLUDE_MINUTES, taxometerOptions.IncludedIntervalMinutes));
            data.Add(PacketUtils.CreateSubPacketStr(PacketContent.SUB_PACKET_TARIFF_NAME, taxometerOptions.TariffName));
        }

        /// <summary>
        /// Handles exactly one sub-packet per call, so callers feed each received sub-packet in
        /// turn. Order matters only in that a later sub-packet with the same code overwrites the
        /// earlier value.
        /// </summary>
        public static void UpdateTaxometerOptionsHolder(TaxometerOptions taxometerOptions, byte[] subPacket)
        {
            // The word at offset 0 identifies which option the sub-packet carries.
            short subPacketType = PacketUtils.getWord(subPacket, 0);
            switch(subPacketType)
            {
                case PacketContent.SUB_PACKET_ORDER_MIN_PRICE:
                    taxometerOptions.PriceMinimal = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_FREE_FIRST_MINUTES:
                    taxometerOptions.FirstFreeMinutes = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_CALCULATE_MODE:
                    // Casting a byte to an enum performs no check, so a byte with no matching
                    // TaxometerCalculateMode member is stored unchanged.
                    taxometerOptions.CalculateMode = (TaxometerCalculateMode)PacketUtils.ExtractByte(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_START_CALCULATE_DISTANCE_AFTER_TIME_SEC:
                    taxometerOptions.StartCalculateDistanceAfterTimeSec = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4097:
                    taxometerOptions.PriceKm = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4098:
                    taxometerOptions.ForEachKm = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4099:
                    taxometerOptions.PriceMinutes = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_FOREACHMINUTE:
                    taxometerOptions.ForEachMinute = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_AVGVELOCITYFORTIME:
                    taxometerOptions.AvgVelocityForTime = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_AVGVELOCITYFORTIMEINTERVAL:
                    taxometerOptions.AvgVelocityForTimeIntervalSec = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_AVGVELOCITYFORKM:
                    taxometerOptions.AvgVelocityForKm = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_AVGVELOCITYFORKMINTERVAL:
                    taxometerOptions.AvgVelocityForKmIntervalSec = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_IDLEPRICE:
                    taxometerOptions.IdlePrice = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_IDLEFOREACHMINUTE:
                    taxometerOptions.IdleForEachMinute = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_FALLINTERVAL:
                    taxometerOptions.FallInterval = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_ROUNDTYPELASTMINUITE:
                    taxometerOptions.RoundTypeLastMinuite = (RepositoryApp.RoundRules.RuleType)PacketUtils.ExtractByte(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_ROUNDLASTMINUITE:
                    taxometerOptions.RoundLastMinuite = PacketUtils.ExtractDouble(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_ROUNDTYPELASTKM:
                    taxometerOptions.RoundTypeLastKm = (RepositoryApp.RoundRules.RuleType)PacketUtils.ExtractByte(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_ROUNDLASTKM:
                    taxometerOptions.RoundLastKm = PacketUtils.ExtractDouble(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_ROUNDTYPEPRICE:
                    taxometerOptions.RoundTypePrice = (RepositoryApp.RoundRules.RuleType)PacketUtils.ExtractByte(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_ROUNDPRICE:
                    taxometerOptions.RoundPrice = PacketUtils.ExtractDouble(subPacket);
                    break;
                // The tariff name and calc type cases come in a different order than they are
                // written, which has no effect because each sub-packet is handled on its own.
                case PacketContent.SUB_PACKET_TARIFF_NAME:
                    taxometerOptions.TariffName = PacketUtils.ExtractString(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_CALC_TYPE:
                    taxometerOptions.CalcType = (TaxometerCalcType)PacketUtils.ExtractByte(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_INCLUDE_KM:
                    taxometerOptions.IncludedIntervalKm = PacketUtils.ExtractInt32(subPacket);
                    break;
                case PacketContent.SUB_PACKET_ORDER_INCLUDE_MINUTES:
                    taxometerOptions.IncludedIntervalMinutes = PacketUtils.ExtractInt32(subPacket);
                    break;
                // Any unlisted code, including one meant for another part of the packet, throws
                // ArgumentException. Callers must route only taxometer sub-packets here or catch
                // the exception.
                default:
                    throw new ArgumentException(string.Format("Данный подпакет не содержит данных для таксометра: {0}", subPacketType));
            }
        }
    }
}
