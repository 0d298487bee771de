/*
 * Computes distances between Locations in two ways. Distance treats coordinates as decimal degrees
 * and iterates on the WGS-84 ellipsoid, returning metres. DistanceForJava treats them in the
 * ddmm.mmmm/100 form produced by GPSPacket_GPRMC, converts them with GetMathLatLon and uses a flat
 * local approximation on a sphere, returning kilometres. Location.DistanceTo uses DistanceForJava.
 */
using System;
using System.Threading;

using GlobalTypes;

namespace GPSWM
{
    public class GPSUtils
    {
        public const double RadiansPerDegree = 0.017453292519943295;
        public const double DegreesPerRadian = 57.29577951308232;

        /// <summary>
        /// Returns its argument unchanged; latitudes and longitudes are neither clamped nor wrapped
        /// here.
        /// </summary>
        private static double NormalizeLatitude(double lat)
        {
            return lat;
        }

        private static double NormalizeLongitude(double lon)
        {
            return lon;
        }

        private static double ToRadians(double degrees)
        {
            return (degrees * GPSUtils.RadiansPerDegree);
        }


        public static double Distance(Location from, Location to)
        {
            // Null, empty or equal locations all give 0 before any computation.
            if (from == null || to == null)
            {
                return 0;
            }

            if (from.IsEmpty || to.IsEmpty)
            {
                return 0;
            }

            if (from.Equals(to))
            {
                return 0;
            }

            double lastCos2SigmaM = 0.0;
            double azimuth = 0.0;
            double reverseAzimuth = 0.0;

            double majorAxis = 6378137; // Equatorial Axis
            double minorAxis = 6356752.2314245; // Polar Axis
            double lat1 = GPSUtils.ToRadians(GPSUtils.NormalizeLatitude(from.Lat));
            double lon1 = GPSUtils.ToRadians(GPSUtils.NormalizeLongitude(from.Lon));
            double lat2 = GPSUtils.ToRadians(GPSUtils.NormalizeLatitude(to.Lat));
            double lon2 = GPSUtils.ToRadians(GPSUtils.NormalizeLongitude(to.Lon));

            // A latitude within 1e-10 rad of a pole is moved just inside it, which keeps Math.Tan
            // finite for the reduced latitude.
            if (System.Math.Abs((Math.PI / 2) - System.Math.Abs(lat1)) < 1e-10)
            {
                lat1 = System.Math.Sign(lat1) * ((Math.PI / 2) - (1e-10));
            }
            if (System.Math.Abs((Math.PI / 2) - System.Math.Abs(lat2)) < 1e-10)
            {
                lat2 = System.Math.Sign(lat2) * ((Math.PI / 2) - (1e-10));
            }

            double flattening = 1 / 298.2572236; // WGS-84
            double reducedLat1 = System.Math.Atan((1 - flattening) * System.Math.Tan(lat1));
            double reducedLat2 = System.Math.Atan((1 - flattening) * System.Math.Tan(lat2));

            // Longitudes are reduced modulo 2π and their difference is folded into 0..π, so 170°
            // and -170° differ by 20°, not 340°.
            lon1 = lon1 % (2 * Math.PI);
            lon2 = lon2 % (2 * Math.PI);

            double lonDifference = System.Math.Abs(lon2 - lon1);

            if (lonDifference > Math.PI)
            {
                lonDifference = 2 * Math.PI - lonDifference;
            }

            double lambda = lonDifference;
            double previousLambda = 0;

            int counter = 0;
            bool thereIsAnException = true;

            double sinAlpha = 0;
            double sinSigma = 0;
            double cosSigma = 0;
            double sigma = 0;
            double cosSqAlpha = 0;
            double cos2SigmaM = 0;
            double C = 0;

            // Repeats until lambda changes by no more than MathUtils.PRECISION; after 50 passes
            // without converging, lambda is set to π and the loop stops.
            while (thereIsAnException)
            {
                counter++;
                if (counter > 50)
                {
                    lambda = Math.PI;
                    break;
                }
                previousLambda = lambda;

                sinSigma = System.Math.Sqrt(System.Math.Pow(System.Math.Cos(reducedLat2) * System.Math.Sin(lambda), 2) + System.Math.Pow(
                    System.Math.Cos(reducedLat1) * System.Math.Sin(reducedLat2) - System.Math.Sin(reducedLat1) * System.Math.Cos(reducedLat2) * System.Math.Cos(lambda), 2
                    ));
                cosSigma = System.Math.Sin(reducedLat1) * System.Math.Sin(reducedLat2) + System.Math.Cos(reducedLat1) * System.Math.Cos(reducedLat2) * System.Math.Cos(lambda);
                sigma = System.Math.Atan2(sinSigma, cosSigma);
                sinAlpha = System.Math.Asin(System.Math.Cos(reducedLat1) * System.Math.Cos(reducedLat2) * System.Math.Sin(lambda) / System.Math.Sin(sigma));
                cos2SigmaM = System.Math.Cos(sigma) - ((2 * System.Math.Sin(reducedLat1) * System.Math.Sin(reducedLat2)) / System.Math.Pow(System.Math.Cos(sinAlpha), 2));

                C = (1.0 / 16.0) * flattening * System.Math.Pow(System.Math.Cos(sinAlpha), 2) * (4 + flattening * (4 - 3 * System.Math.Pow(System.Math.Cos(sinAlpha), 2)));

                lambda = lonDifference + (1 - C) * flattening * System.Math.Sin(sinAlpha) * (sigma + C * System.Math.Sin(sigma) * (cos2SigmaM + C * System.Math.Cos(sigma)
                    * (-1 + 2 * System.Math.Pow(cos2SigmaM, 2))));

                // lambda is capped at π and previousLambda is set to the same value, which ends
                // the loop on that pass.
                if (lambda > Math.PI)
                {
                    previousLambda = Math.PI;
                    lambda = Math.PI;
                }

                thereIsAnException = (System.Math.Abs(lambda - previousLambda) > MathUtils.PRECISION);
                // NaN results, for example from dividing by a zero Math.Sin(sigma), are not
                // stored, so the final formula uses the last pass that produced a number. If every
                // pass gave NaN the initial zeros remain, deltaSigma is 0 and the result is 0.
                if (!double.IsNaN(sinAlpha)) /// discard NaN-values
                {
                    azimuth = sinAlpha;
                    reverseAzimuth = sigma;
                    lastCos2SigmaM = cos2SigmaM;
                }

                // Yields the thread to others on every pass.
                Thread.Sleep(0);
            }

            // uSquared, A and B are the series terms of the ellipsoidal correction; the result is
            // the minor axis times A times the corrected angle, so it is in the unit of the axes,
            // metres.
            double uSquared = (Math.Pow(Math.Cos(azimuth), 2) * (Math.Pow(majorAxis, 2) - Math.Pow(minorAxis, 2))) / Math.Pow(minorAxis, 2);


            double A = 1 + ((uSquared / 16384) * (4096 + uSquared * (-768 + uSquared * (320 - 175 * uSquared))));
            double B = (uSquared / 1024) * (256 + uSquared * (-128 + uSquared * (74 - 47 * uSquared)));

            double deltaSigma = B * Math.Sin(reverseAzimuth) * (lastCos2SigmaM + ((B / 4) * (Math.Cos(reverseAzimuth) *
                                    (-1 + 2 * Math.Pow(lastCos2SigmaM, 2)) - ((B / 6) * lastCos2SigmaM * (-3 + 4 * Math.Pow(Math.Sin(reverseAzimuth), 2)) *
                                    (-3 + 4 * Math.Pow(lastCos2SigmaM, 2))))));

            double result = minorAxis * A * (reverseAzimuth - deltaSigma);

            return result;
        }

        /// <summary>
        /// Converts the ddmm.mmmm/100 form to radians. For example, 55.301234 is 55 degrees plus
        /// 0.301234 × 100 / 60 = 0.50206, which gives 55.50206 degrees, then multiplied by π / 180.
        /// </summary>
        public static double GetMathLatLon(double nmeaLatOrLon)
        {
            double dbLatLon = nmeaLatOrLon;

            return ((Math.Floor(dbLatLon) + (dbLatLon - Math.Floor(dbLatLon)) * 100 / 60) * Math.PI) / 180;
        }

        /// <summary>
        /// Returns kilometres on a sphere of radius 6371.01 km, after the same null, empty and
        /// equal checks as Distance.
        /// </summary>
        public static double DistanceForJava(Location from, Location to)
        {
            if (from == null || to == null)
            {
                return 0;
            }

            if (from.IsEmpty || to.IsEmpty)
            {
                return 0;
            }

            if (from.Equals(to))
            {
                return 0;
            }

            double dY1 = GetMathLatLon(from.Lat);
            double dX1 = GetMathLatLon(from.Lon);
            double dY2 = GetMathLatLon(to.Lat);
            double dX2 = GetMathLatLon(to.Lon);

            double dDP = dY1 - dY2;
            double dDL = dX1 - dX2;

            double radius = 6371.01;


            double dP = dDP * radius;
            // The east–west leg is measured at both latitudes; in either branch below dDifL
            // becomes half their difference and dL_ their mean.
            double dL = dDL * radius * Math.Cos(dY1);
            double dL1 = dDL * radius * Math.Cos(dY2);

            double dDifL;
            double dL_;
            double dLen;
            if (dL1 > dL)
            {
                dDifL = (dL1 - dL) / 2;
            }
            else
            {
                dDifL = (dL - dL1) / 2;
            }

            // Worked example: going from 55.30 to 55.31 at the same longitude is one minute of
            // latitude, so dP is 0.000290888 × 6371.01 ≈ 1.853 km. Both east–west legs are 0, so
            // the result is about 1.853 km.
            double dPow2 = dP * dP - dDifL * dDifL;

            if (dL1 > dL)
            {
                dL_ = dL + dDifL;
            }
            else
            {
                dL_ = dL1 + dDifL;
            }


            dLen = Math.Sqrt(dPow2 + dL_ * dL_);
            // Distances over 10 km are returned as 0, so Location.IsStanding treats such a jump as
            // standing still.
            if (dLen > 10)
            {
                dLen = 0;
            }
            return dLen;
        }

    }
}
