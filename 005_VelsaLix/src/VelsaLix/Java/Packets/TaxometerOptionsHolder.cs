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
        private TaxometerOptions taxometerOptions;
        public TaxometerOptionsHolder(TaxometerOptions taxometerOptions)
        {
            this.taxometerOptions = taxometerOptions;
        }

        /// <summary>
        /// Appends one sub-packet per option. Every code used here must have a matching case in
        /// UpdateTaxometerOptionsHolder, which throws on codes it does not know.
        /// </summary>
        public void GetTaxometerSubPackets(List<byte[]> data)
        {
            data.Add(PacketUtils.CreateSubPacketInt32(4105, taxometerOptions.PriceMinimal));
            data.Add(PacketUtils.CreateSubPacketInt32(4109, taxometerOptions.FirstFreeMinutes));
            // Mixed is never sent. The reader leaves CalculateMode untouched when this code
            // is absent, so the receiving object must already hold Mixed by default.
            if (taxometerOptions.CalculateMode != TaxometerCalculateMode.Mixed)
            {
                // The byte cast keeps only the low 8 bits, so enum values above 255 would arrive
                // changed. The same holds for every (byte) cast below.
                data.Add(PacketUtils.CreateSubPacketByte(4120, (byte)taxometerOptions.CalculateMode));
            }
            // Zero or negative delays are not sent, and the receiver keeps its current value for
            // them.
            if (taxometerOptions.StartCalculateDistanceAfterTimeSec > 0)
            {
                data.Add(PacketUtils.CreateSubPacketInt32(4121, taxometerOptions.StartCalculateDistanceAfterTimeSec));
            }
            data.Add(PacketUtils.CreateSubPacketInt32(4097, taxometerOptions.PriceKm));
            data.Add(PacketUtils.CreateSubPacketInt32(4098, taxometerOptions.ForEachKm));
            data.Add(PacketUtils.CreateSubPacketInt32(4099, taxometerOptions.PriceMinutes));
            data.Add(PacketUtils.CreateSubPacketInt32(4100, taxometerOptions.ForEachMinute));
            data.Add(PacketUtils.CreateSubPacketInt32(4101, taxometerOptions.AvgVelocityForTime));
            data.Add(PacketUtils.CreateSubPacketInt32(4102, taxometerOptions.AvgVelocityForTimeIntervalSec));
            data.Add(PacketUtils.CreateSubPacketInt32(4103, taxometerOptions.AvgVelocityForKm));
            data.Add(PacketUtils.CreateSubPacketInt32(4104, taxometerOptions.AvgVelocityForKmIntervalSec));
            data.Add(PacketUtils.CreateSubPacketInt32(4106, taxometerOptions.IdlePrice));
            data.Add(PacketUtils.CreateSubPacketInt32(4107, taxometerOptions.IdleForEachMinute));
            data.Add(PacketUtils.CreateSubPacketInt32(4108, taxometerOptions.FallInterval));
            data.Add(PacketUtils.CreateSubPacketByte(4111, (byte)taxometerOptions.RoundTypeLastMinuite));
            // Doubles travel as their raw 64-bit pattern and are read back with ExtractDouble, so
            // no precision is lost.
            data.Add(PacketUtils.CreateSubPacketInt64(4110, PacketUtils.DoubleToInt64Bits(taxometerOptions.RoundLastMinuite)));
            data.Add(PacketUtils.CreateSubPacketByte(4113, (byte)taxometerOptions.RoundTypeLastKm));
            data.Add(PacketUtils.CreateSubPacketInt64(4112, PacketUtils.DoubleToInt64Bits(taxometerOptions.RoundLastKm)));
            data.Add(PacketUtils.CreateSubPacketByte(4115, (byte)taxometerOptions.RoundTypePrice));
            data.Add(PacketUtils.CreateSubPacketInt64(4114, PacketUtils.DoubleToInt64Bits(taxometerOptions.RoundPrice)));
            data.Add(PacketUtils.CreateSubPacketByte(4117, (byte)taxometerOptions.CalcType));
            data.Add(PacketUtils.CreateSubPacketInt32(4118, taxometerOptions.IncludedIntervalKm));
            data.Add(PacketUtils.CreateSubPacketInt32(4119, taxometerOptions.IncludedIntervalMinutes));
            data.Add(PacketUtils.CreateSubPacketStr(4116, taxometerOptions.TariffName));
        }

        /// <summary>
        /// Each call updates exactly one field, chosen by the sub-packet type. Fields whose code
        /// never arrives keep their previous values.
        /// </summary>
        public static void UpdateTaxometerOptionsHolder(TaxometerOptions taxometerOptions, byte[] subPacket)
        {
            // The first word of a sub-packet is its type code.
            short subPacketType = PacketUtils.getWord(subPacket, 0);
            switch(subPacketType)
            {
                case 4105:
                    taxometerOptions.PriceMinimal = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4109:
                    taxometerOptions.FirstFreeMinutes = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4120:
                    // Byte values are cast to the enums unchecked, so an undefined number is
                    // stored as is.
                    taxometerOptions.CalculateMode = (TaxometerCalculateMode)PacketUtils.ExtractByte(subPacket);
                    break;
                case 4121:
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
                case 4100:
                    taxometerOptions.ForEachMinute = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4101:
                    taxometerOptions.AvgVelocityForTime = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4102:
                    taxometerOptions.AvgVelocityForTimeIntervalSec = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4103:
                    taxometerOptions.AvgVelocityForKm = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4104:
                    taxometerOptions.AvgVelocityForKmIntervalSec = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4106:
                    taxometerOptions.IdlePrice = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4107:
                    taxometerOptions.IdleForEachMinute = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4108:
                    taxometerOptions.FallInterval = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4111:
                    taxometerOptions.RoundTypeLastMinuite = (RepositoryApp.RoundRules.RuleType)PacketUtils.ExtractByte(subPacket);
                    break;
                case 4110:
                    taxometerOptions.RoundLastMinuite = PacketUtils.ExtractDouble(subPacket);
                    break;
                case 4113:
                    taxometerOptions.RoundTypeLastKm = (RepositoryApp.RoundRules.RuleType)PacketUtils.ExtractByte(subPacket);
                    break;
                case 4112:
                    taxometerOptions.RoundLastKm = PacketUtils.ExtractDouble(subPacket);
                    break;
                case 4115:
                    taxometerOptions.RoundTypePrice = (RepositoryApp.RoundRules.RuleType)PacketUtils.ExtractByte(subPacket);
                    break;
                case 4114:
                    taxometerOptions.RoundPrice = PacketUtils.ExtractDouble(subPacket);
                    break;
                case 4116:
                    taxometerOptions.TariffName = PacketUtils.ExtractString(subPacket);
                    break;
                case 4117:
                    taxometerOptions.CalcType = (TaxometerCalcType)PacketUtils.ExtractByte(subPacket);
                    break;
                case 4118:
                    taxometerOptions.IncludedIntervalKm = PacketUtils.ExtractInt32(subPacket);
                    break;
                case 4119:
                    taxometerOptions.IncludedIntervalMinutes = PacketUtils.ExtractInt32(subPacket);
                    break;
                // Callers must pass only taxometer sub-packets. Any other type ends in
                // ArgumentException.
                default:
                    throw new ArgumentException(string.Format("Данный подпакет не содержит данных для таксометра: {0}", subPacketType));
            }
        }
    }
}
