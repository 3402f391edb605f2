/*
 * Holds a geographic position as plain data: WorldPosition combines a Latitude, a Longitude and an
 * elevation. Each coordinate stores whole degrees, fractional minutes and a hemisphere. The types
 * only store what is set, and no setter checks ranges, signs or that minutes stay below 60.
 * WorldPosition creates its own Latitude and Longitude up front, so a new position can be filled
 * in through its properties without null checks, unless a setter assigns null.
 */
namespace TalroVel.MiForms
{
    using System;
    [Serializable]
    public class Longitude : MarshalByRefObject
    {
        /// <summary>
        /// A new Longitude starts in the West hemisphere, while Latitude's hemisphere starts at the
        /// enum's default value.
        /// </summary>
        private CardinalDirection _Hemisphere = CardinalDirection.West;
        private int _nDegrees;
        /// <summary>
        /// Holds degrees and minutes separately, so 12° 30.5' is stored as Degrees 12 and Minutes
        /// 30.5.
        /// </summary>
        private double _nMinutes;

        /// <summary>
        /// Initializes a new instance of the <see cref="Longitude"/> class.
        /// </summary>
        public Longitude()
        {
        }

        public CardinalDirection Hemisphere
        {
            get
            {
                return this._Hemisphere;
            }
            set
            {
                this._Hemisphere = value;
            }
        }

        public int Degrees
        {
            get
            {
                return this._nDegrees;
            }
            set
            {
                this._nDegrees = value;
            }
        }

        public double Minutes
        {
            get
            {
                return this._nMinutes;
            }
            set
            {
                this._nMinutes = value;
            }
        }
    }

    [Serializable]
    public class Latitude : MarshalByRefObject
    {
        private int _nDegrees;
        private double _nMinutes;
        /// <summary>
        /// This field has no initializer, so a new Latitude reports the default CardinalDirection
        /// value until it is set.
        /// </summary>
        private CardinalDirection _Hemisphere;

        /// <summary>
        /// Initializes a new instance of the <see cref="Latitude"/> class.
        /// </summary>
        public Latitude()
        {

        }

        public CardinalDirection Hemisphere
        {
            get
            {
                return this._Hemisphere;
            }
            set
            {
                this._Hemisphere = value;
            }
        }

        public int Degrees
        {
            get
            {
                return this._nDegrees;
            }
            set
            {
                this._nDegrees = value;
            }
        }

        public double Minutes
        {
            get
            {
                return this._nMinutes;
            }
            set
            {
                this._nMinutes = value;
            }
        }
    }

    [Serializable]
    public class WorldPosition : MarshalByRefObject
    {
        /// <summary>
        /// Both coordinates are created eagerly, so they are never null on a freshly constructed
        /// position.
        /// </summary>
        private Latitude _Latitude = new Latitude();
        private Longitude _Longitude = new Longitude();
        private double _nElevation;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorldPosition"/> class.
        /// </summary>
        public WorldPosition()
        {
        }

        public Latitude Latitude
        {
            get
            {
                // Returns the stored instance itself, so changing its Degrees or Minutes changes
                // this position directly.
                return this._Latitude;
            }
            set
            {
                this._Latitude = value;
            }
        }

        public Longitude Longitude
        {
            get
            {
                return this._Longitude;
            }
            set
            {
                this._Longitude = value;
            }
        }

        /// <summary>
        /// Gets or sets the elevation.
        /// </summary>
        /// <value>
        /// The elevation.
        /// </value>
        public double Elevation
        {
            get
            {
                return this._nElevation;
            }
            set
            {
                this._nElevation = value;
            }
        }
    }

}
