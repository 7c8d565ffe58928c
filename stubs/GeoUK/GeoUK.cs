// Replacement for the GeoUK NuGet package, which is not served here. It holds only the members
// that MainWindow.xaml.cs calls, computed from the published National Grid formulas: the inverse
// Transverse Mercator projection, geodetic and geocentric coordinates, and the 7-parameter
// Helmert transformation from OSGB36 to ETRS89.
using System;
using GeoUK.Coordinates;
using GeoUK.Ellipsoids;
using GeoUK.Projections;

namespace GeoUK.Coordinates
{
    public class EastingNorthing
    {
        public EastingNorthing(double easting, double northing)
        {
            Easting = easting;
            Northing = northing;
        }

        public double Easting { get; }
        public double Northing { get; }
    }

    //Geocentric coordinates in metres
    public class Cartesian
    {
        public Cartesian(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    //Decimal degrees
    public class LatitudeLongitude
    {
        public LatitudeLongitude(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}

namespace GeoUK.Ellipsoids
{
    public abstract class Ellipsoid
    {
        protected Ellipsoid(double semiMajorAxis, double semiMinorAxis)
        {
            SemiMajorAxis = semiMajorAxis;
            SemiMinorAxis = semiMinorAxis;
        }

        public double SemiMajorAxis { get; }
        public double SemiMinorAxis { get; }

        //Eccentricity squared
        public double EccentricitySquared
        {
            get { return 1 - SemiMinorAxis * SemiMinorAxis / (SemiMajorAxis * SemiMajorAxis); }
        }
    }

    public class Airy1830 : Ellipsoid
    {
        public Airy1830() : base(6377563.396, 6356256.909) { }
    }

    public class Wgs84 : Ellipsoid
    {
        public Wgs84() : base(6378137.000, 6356752.314245) { }
    }
}

namespace GeoUK.Projections
{
    //Transverse Mercator constants of the National Grid
    public class BritishNationalGrid
    {
        public double ScaleFactor { get; } = 0.9996012717;
        public double TrueOriginLatitude { get; } = 49;
        public double TrueOriginLongitude { get; } = -2;
        public double FalseOriginEasting { get; } = 400000;
        public double FalseOriginNorthing { get; } = -100000;
    }
}

namespace GeoUK
{
    public static class Convert
    {
        const double Degrees = 180 / Math.PI;

        //Grid coordinates to latitude and longitude on the ellipsoid (height 0), then to X, Y, Z
        public static Cartesian ToCartesian(Ellipsoid ellipsoid, BritishNationalGrid projection, EastingNorthing coordinates)
        {
            double a = ellipsoid.SemiMajorAxis;
            double b = ellipsoid.SemiMinorAxis;
            double e2 = ellipsoid.EccentricitySquared;
            double f0 = projection.ScaleFactor;
            double phi0 = projection.TrueOriginLatitude / Degrees;
            double lambda0 = projection.TrueOriginLongitude / Degrees;
            double n = (a - b) / (a + b);
            double northing = coordinates.Northing - projection.FalseOriginNorthing;

            //Find the latitude whose meridional arc matches the northing, to 0.01 mm
            double phi = phi0;
            double m = 0;
            do
            {
                phi += (northing - m) / (a * f0);
                double dPhi = phi - phi0;
                double sPhi = phi + phi0;
                m = b * f0 * ((1 + n + 1.25 * n * n + 1.25 * n * n * n) * dPhi
                    - (3 * n + 3 * n * n + 21.0 / 8 * n * n * n) * Math.Sin(dPhi) * Math.Cos(sPhi)
                    + (15.0 / 8 * n * n + 15.0 / 8 * n * n * n) * Math.Sin(2 * dPhi) * Math.Cos(2 * sPhi)
                    - 35.0 / 24 * n * n * n * Math.Sin(3 * dPhi) * Math.Cos(3 * sPhi));
            }
            while (Math.Abs(northing - m) >= 0.00001);

            double sin = Math.Sin(phi);
            double nu = a * f0 / Math.Sqrt(1 - e2 * sin * sin);
            double rho = a * f0 * (1 - e2) / Math.Pow(1 - e2 * sin * sin, 1.5);
            double eta2 = nu / rho - 1;
            double t = Math.Tan(phi);
            double t2 = t * t;
            double t4 = t2 * t2;
            double sec = 1 / Math.Cos(phi);

            double vii = t / (2 * rho * nu);
            double viii = t / (24 * rho * Math.Pow(nu, 3)) * (5 + 3 * t2 + eta2 - 9 * t2 * eta2);
            double ix = t / (720 * rho * Math.Pow(nu, 5)) * (61 + 90 * t2 + 45 * t4);
            double x = sec / nu;
            double xi = sec / (6 * Math.Pow(nu, 3)) * (nu / rho + 2 * t2);
            double xii = sec / (120 * Math.Pow(nu, 5)) * (5 + 28 * t2 + 24 * t4);
            double xiia = sec / (5040 * Math.Pow(nu, 7)) * (61 + 662 * t2 + 1320 * t4 + 720 * t4 * t2);

            double dE = coordinates.Easting - projection.FalseOriginEasting;
            double latitude = phi - vii * Math.Pow(dE, 2) + viii * Math.Pow(dE, 4) - ix * Math.Pow(dE, 6);
            double longitude = lambda0 + x * dE - xi * Math.Pow(dE, 3) + xii * Math.Pow(dE, 5) - xiia * Math.Pow(dE, 7);

            //Latitude and longitude to geocentric X, Y, Z
            double sinLat = Math.Sin(latitude);
            double radius = a / Math.Sqrt(1 - e2 * sinLat * sinLat);
            return new Cartesian(
                radius * Math.Cos(latitude) * Math.Cos(longitude),
                radius * Math.Cos(latitude) * Math.Sin(longitude),
                (1 - e2) * radius * sinLat);
        }

        //Geocentric X, Y, Z to latitude and longitude on the ellipsoid
        public static LatitudeLongitude ToLatitudeLongitude(Ellipsoid ellipsoid, Cartesian coordinates)
        {
            double e2 = ellipsoid.EccentricitySquared;
            double p = Math.Sqrt(coordinates.X * coordinates.X + coordinates.Y * coordinates.Y);
            double latitude = Math.Atan2(coordinates.Z, p * (1 - e2));
            double previous;
            do
            {
                previous = latitude;
                double sin = Math.Sin(latitude);
                double nu = ellipsoid.SemiMajorAxis / Math.Sqrt(1 - e2 * sin * sin);
                latitude = Math.Atan2(coordinates.Z + e2 * nu * sin, p);
            }
            while (Math.Abs(latitude - previous) > 1e-12);

            return new LatitudeLongitude(latitude * Degrees, Math.Atan2(coordinates.Y, coordinates.X) * Degrees);
        }
    }

    public static class Transform
    {
        //7-parameter Helmert shift: the published ETRS89 to OSGB36 parameters with every sign reversed
        public static Cartesian Osgb36ToEtrs89(Cartesian coordinates)
        {
            const double arcSeconds = Math.PI / (180 * 3600);
            double tx = 446.448, ty = -125.157, tz = 542.060;
            double s = -20.4894e-6;
            double rx = 0.1502 * arcSeconds, ry = 0.2470 * arcSeconds, rz = 0.8421 * arcSeconds;

            double x = coordinates.X, y = coordinates.Y, z = coordinates.Z;
            return new Cartesian(
                tx + (1 + s) * x - rz * y + ry * z,
                ty + rz * x + (1 + s) * y - rx * z,
                tz - ry * x + rx * y + (1 + s) * z);
        }
    }
}
