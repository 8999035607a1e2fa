/*
 * Keeps a tone curve as knots in the unit square, sorted by X, whose first and last knots are the
 * black and white points, plus a Power midpoint between them. Moving an edge knot first recomputes
 * Power and then linearly remaps the inner knots into the new edge range. A Power change
 * recomputes Bend, which reshapes the inner knots' X through an exponent. Knots must be filled,
 * for example by SetDefault, before any edit, and MinXChanged, MaxXChanged and PowerChanged report
 * the settled values.
 */
using Common.Filters.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Luminar.Filters.DataModels
{
    public class CurveDataModel
    {
        public const int SplineSegmentsCount = 1000;

        public const int MaxKnotsCount = 10;

        /// <summary>
        /// Smallest X distance kept between Power and each edge knot, and between a dragged inner
        /// knot and its neighbours.
        /// </summary>
        public const double MinGap = 0.05d;

        public const double KnotHitRadius = 9d;

        public const double Minimum = 0d;

        public const double Maximum = 1d;

        public const double Middle = 0.5d;

        private double _power = Middle;

        /// <summary>
        /// Power's relative place between the edge knots, from 0 to 1. SetBend reads the old value
        /// to undo the previous exponent.
        /// </summary>
        private double _bend = Middle;

        /// <summary>
        /// Index 0 is the black point and the last index is the white point. The public setter
        /// stores any list as given.
        /// </summary>
        private List<Point> _knots;

        public event Action<double> MinXChanged;

        public event Action<double> MaxXChanged;

        public event Action<double> PowerChanged;

        public double Power
        {
            get => _power;
            private set => _power = value;
        }

        public double Bend
        {
            get => _bend;
            private set => SetBend(value);
        }

        public List<Point> Knots
        {
            get => _knots;
            set => _knots = value;
        }

        /// <summary>
        /// Returns -1 for a point outside the unit square or outside the black-to-white X range.
        /// Otherwise it adds the point, resorts by X and returns the new index, so (0.5, 0.3)
        /// between (0,0) and (1,1) returns 1.
        /// </summary>
        public int AddKnot(Point knot)
        {
            if (knot.X < Minimum || knot.Y < Minimum || knot.X > Maximum || knot.Y > Maximum)
            {
                return -1; 
            }

            var firstKnot = _knots[0];
            var lastKnot = _knots.Last();
            if (knot.X < firstKnot.X || knot.X > lastKnot.X)
            {
                return -1;
            }

            _knots.Add(knot);
            _knots.Sort(ComparePointsByX);
            return _knots.IndexOf(knot);
        }

        /// <summary>
        /// With only the two edge knots nothing changes. Otherwise an edge index snaps that knot
        /// back to its corner without raising events, and an inner index removes the knot.
        /// </summary>
        public void ResetKnotAt(int index)
        {
            if (_knots.Count <= 2)
            {
                return;
            }
            
            if (index == 0)
            {
                _knots[0] = new Point(Minimum, Minimum);
                return;
            }

            if (index == _knots.Count - 1)
            {
                _knots[_knots.Count - 1] = new Point(Maximum, Maximum);
                return;
            }

            _knots.RemoveAt(index);
        }

        /// <summary>
        /// Clamps to [0, 1] and moves the black knot through MoveKnotToPoint, keeping its Y. The
        /// returned X can differ from the request, because CalculateBlackValue may hold it MinGap
        /// below Power.
        /// </summary>
        private double SetMinX(double minX)
        {
            minX = Math.Max(Minimum, Math.Min(minX, Maximum));
            MoveKnotToPoint(0, new Point(minX, _knots[0].Y));
            return _knots[0].X;
        }

        private double SetMaxX(double maxX)
        {
            maxX = Math.Max(Minimum, Math.Min(maxX, Maximum));
            MoveKnotToPoint(_knots.Count - 1, new Point(maxX, _knots[_knots.Count - 1].Y));
            return _knots[_knots.Count - 1].X;
        }

        /// <summary>
        /// Returns the knot's index after the move, or -1 when given -1. Edge knots go through
        /// MoveEdgeKnotAtIndex and raise their Min/Max event, while inner knots are checked against
        /// the others in index order.
        /// </summary>
        public int MoveKnotToPoint(int knotIndex, Point point)
        {
            if (knotIndex == -1)
            {
                return -1;
            }

            // Both X and Y have a floor of Minimum, the same value the defaults sit at.
            const double minimum = Minimum;
            
            point.X = Math.Max(minimum, Math.Min(point.X, Maximum));
            point.Y = Math.Max(minimum, Math.Min(point.Y, Maximum));
            if (knotIndex == 0 || knotIndex == _knots.Count - 1)
            {
                MoveEdgeKnotAtIndex(knotIndex, point);
                RaiseMinMaxChanged(knotIndex);
                return knotIndex;
            }

            var searchResult = -1;
            for (var i = 0; i < _knots.Count; i++)
            {
                if (i == knotIndex)
                {
                    continue;
                }
                
                // The first knot that the point passes, or comes within MinGap of, becomes the
                // target slot. Smaller indexes are tested from the left and larger ones from the
                // right.
                if ((knotIndex > i && point.X < _knots[i].X + MinGap) ||
                    (knotIndex < i && point.X > _knots[i].X - MinGap))
                    {
                        searchResult = i;
                        break;
                    }
            }

            // An inner knot may not reach an edge knot, so the move is dropped: with X [0, 0.3,
            // 0.6, 1], moving index 1 to 0.02 leaves it at 0.3.
            if (searchResult == 0 || searchResult == _knots.Count - 1)
            {
                return knotIndex;
            }
            
            // Removing before inserting keeps the order right: moving index 1 to 0.7 in [0, 0.3,
            // 0.6, 1] gives [0, 0.6, 0.7, 1] and returns 2.
            if (searchResult != -1)
            {
                _knots.RemoveAt(knotIndex);
                _knots.Insert(searchResult, point);
                knotIndex = searchResult;
            }
            else
            {
                _knots[knotIndex] = point;
            }
            
            return knotIndex;
        }

        /// <summary>
        /// Besides the corner knots, routing Power through UpdatePowerAdjuster also recomputes Bend
        /// and raises PowerChanged.
        /// </summary>
        public void SetDefault()
        {
            Knots = new List<Point> { new Point(Minimum, Minimum), new Point(Maximum, Maximum) };
            UpdatePowerAdjuster(Middle);
        }

        public bool IsDefault()
        {
            var isPowerChanged = Power != Middle;
            var areKnotsChanged = Knots.Count != 2
                || Knots[0].X != Minimum || Knots[0].Y != Minimum
                || Knots[1].X != Maximum || Knots[1].Y != Maximum;
            return isPowerChanged || areKnotsChanged;
        }

        /// <summary>
        /// Bend is Power's share of the black-to-white span, with the span widened so that Power
        /// sits MinGap inside it, clamped to [0, 1]. Black 0.2, white 1 and Power 0.6 give 0.5,
        /// while Power 0.22 stretches the low end to 0.17 and gives about 0.06.
        /// </summary>
        private void UpdateBendAdjuster(double newValue)
        {
            var power = newValue;
            var min = _knots[0].X;
            var max = _knots[_knots.Count - 1].X;
            
            if (power < min + MinGap)
            {
                min = power - MinGap;
                if (min < Minimum)
                {
                    min = Minimum;
                }
            }
            else if (power > max - MinGap)
            {
                max = power + MinGap;
                if (max > Maximum)
                {
                    max = Maximum;
                }
            }

            Bend = (power - min) / (max - min);
        }

        /// <summary>
        /// Bend is recomputed, which moves the inner knots, before PowerChanged fires, so listeners
        /// see the reshaped knots.
        /// </summary>
        private void UpdatePowerAdjuster(double newValue)
        {
            Power = newValue;
            UpdateBendAdjuster(Power);
            PowerChanged?.Invoke(newValue);
        }

        public void SetPowerAdjuster(double newValue)
        {
            UpdatePowerAdjuster(CalculatePowerValue(newValue));
        }

        /// <summary>
        /// The first pass limits the request without touching Power. SetMinX then runs
        /// CalculateBlackValue again, with Power updates, while the knot moves.
        /// </summary>
        public void SetBlackAdjuster(double newValue)
        {
            SetMinX(CalculateBlackValue(newValue, false));
        }

        public void SetWhiteAdjuster(double newValue)
        {
            SetMaxX(CalculateWhiteValue(newValue, false));
        }

        /// <summary>
        /// Keeps Power MinGap inside the edges; with black at 0, a request of 0.02 returns 0.05.
        /// With black above 0, black is pushed to the request minus MinGap, which can itself update
        /// Power, and the result sits MinGap above the new black.
        /// </summary>
        private double CalculatePowerValue(double newValue)
        {
            var black = _knots[0].X;
            var white = _knots[_knots.Count - 1].X;
            
            if (black + MinGap > newValue)
            {
                if (black == Minimum)
                {
                    return black + MinGap;
                }
        
                black = SetMinX(newValue - MinGap);
                return black + MinGap;
            }

            if (white - MinGap < newValue)
            {
                if (white == Maximum)
                {
                    return white - MinGap;
                }
        
                white = SetMaxX(newValue + MinGap);
                return white - MinGap;
            }

            return newValue;
        }

        /// <summary>
        /// If the new black comes within MinGap of Power, Power is dragged by the same delta while
        /// it stays MinGap under white; otherwise black is capped at Power minus MinGap. Elsewhere
        /// Power keeps its proportional place: black 0, white 1, Power 0.5 and a new black of 0.2
        /// give Power 0.6.
        /// </summary>
        private double CalculateBlackValue(double newValue, bool updatePowerValue = true)
        {
            double newPower;
            var black = _knots[0].X;
            var white = _knots[_knots.Count - 1].X;

            if (newValue >= Power - MinGap)
            {
                var delta = newValue - black;
                if (Power + delta < white - MinGap)
                {
                    if (updatePowerValue)
                    {
                        UpdatePowerAdjuster(Power + delta);
                    }
            
                    return newValue;
                }

                return Power - MinGap;
            }

            newPower = CalculatePowerWhenBlackChanged(newValue);
            var needUpdate = white - MinGap > newPower && newValue + MinGap < newPower && updatePowerValue;
            if (needUpdate)
            {
                UpdatePowerAdjuster(newPower);
            }

            return newValue;
        }

        /// <summary>
        /// Mirror of CalculateBlackValue: with black 0, white 1 and Power 0.5, a new white of 0.8
        /// moves Power to 0.4.
        /// </summary>
        private double CalculateWhiteValue(double newValue, bool updatePowerValue = true)
        {
            double newPower;
            var black = _knots[0].X;
            var white = _knots[_knots.Count - 1].X;

            if (newValue <= Power + MinGap)
            {
                var delta = newValue - white;
                if (Power + delta > black + MinGap)
                {
                    if (updatePowerValue)
                    {
                        UpdatePowerAdjuster(Power + delta);
                    }
            
                    return newValue;
                }

                return Power + MinGap;
            }
        
            newPower = CalculatePowerWhenWhiteChanged(newValue);
            var needUpdate = newValue - MinGap > newPower && black + MinGap < newPower && updatePowerValue;
            if (needUpdate)
            {
                UpdatePowerAdjuster(newPower);
            }
            
            return newValue;
        }

        /// <summary>
        /// k is Power's distance to white over its distance to black. The result keeps that ratio
        /// with the new black in place of the old one.
        /// </summary>
        private double CalculatePowerWhenBlackChanged(double newBlackValue)
        {
            var originalBlack = _knots[0].X;
            var originalWhite = _knots[_knots.Count - 1].X;
            var k = (originalWhite - Power) / (Power - originalBlack);
            return (originalWhite + k * newBlackValue) / (1d + k);
        }

        private double CalculatePowerWhenWhiteChanged(double newWhiteValue)
        {
            var originalBlack = _knots[0].X;
            var originalWhite = _knots[_knots.Count - 1].X;
            var k = (originalWhite - Power) / (Power - originalBlack);
            return (newWhiteValue + k * originalBlack) / (1d + k);
        }

        /// <summary>
        /// The Calculate call runs while the edges still hold their old positions, which its ratio
        /// formulas read. Only afterwards does RemapKnotsRange move the edge knot.
        /// </summary>
        private void MoveEdgeKnotAtIndex(int index, Point relativePoint)
        {
            var x = 0d;
            if (index == 0)
            {
                x = CalculateBlackValue(relativePoint.X);
            }

            if (index == _knots.Count - 1)
            {
                x = CalculateWhiteValue(relativePoint.X);
            }

            var point = new Point(x, relativePoint.Y);
            RemapKnotsRange(index, point);
        }

        /// <summary>
        /// Inner knots map linearly from the old edge box to the new one, in both X and Y. Moving
        /// black from (0,0) to (0.2,0), with white at (1,1), takes (0.5, 0.5) to (0.6, 0.5).
        /// </summary>
        private void RemapKnotsRange(int index, Point relativePoint)
        {
            var rangeBegin = _knots[0];
            var rangeEnd = _knots[_knots.Count - 1];
            var newRangeBegin = rangeBegin;
            var newRangeEnd = rangeEnd;

            if (index == 0)
            {
                newRangeBegin = relativePoint;
            }
            else
            {
                newRangeEnd = relativePoint;
            }
            
            for (var i = 1; i < _knots.Count - 1; i++)
            {
                var point = _knots[i];
                point.X = Remap(point.X, rangeBegin.X, rangeEnd.X, newRangeBegin.X, newRangeEnd.X);
                point.Y = Remap(point.Y, rangeBegin.Y, rangeEnd.Y, newRangeBegin.Y, newRangeEnd.Y);
                _knots[i] = point;
            }
            
            _knots[index] = relativePoint;
        }

        /// <summary>
        /// Each inner X is normalised to the black-to-white span and raised to the reciprocal of
        /// PowerFunction(old bend) to undo it. It is then raised to PowerFunction(new bend) and
        /// scaled back, while Y is untouched.
        /// </summary>
        private void SetBend(double newBend)
        {
            if (newBend == _bend)
            {
                return;
            }

            var min = _knots[0].X;
            var max = _knots[_knots.Count - 1].X;
            var newPower = SplineHelper.PowerFunction(newBend);
            var originalPower = 1d / SplineHelper.PowerFunction(_bend);
            for (var i = 1; i < _knots.Count - 1; i++)
            {
                var point = _knots[i];
                var x = (point.X - min) / (max - min);
                x = Math.Pow(x, originalPower);
                x = Math.Pow(x, newPower);
                point.X = x * (max - min) + min;
                _knots[i] = point;
            }
            _bend = newBend;
        }

        private void RaiseMinMaxChanged(int knotIndex)
        {
            if (knotIndex == 0)
            {
                MinXChanged?.Invoke(Knots[knotIndex].X);
                return;
            }

            MaxXChanged?.Invoke(Knots[knotIndex].X);
        }

        /// <summary>
        /// A zero-width old range returns the value unchanged instead of dividing by zero.
        /// </summary>
        private static double Remap(double value, double oldMin, double oldMax, double newMin, double newMax)
        {
            var oldDelta = oldMax - oldMin;
            var newDelta = newMax - newMin;
            if (oldDelta == 0)
            {
                return value;
            }
            
            value = (value - oldMin) / oldDelta;
            value = value * newDelta + newMin;
            return value;
        }

        private static int ComparePointsByX(Point p1, Point p2)
        {
            return p1.X.CompareTo(p2.X);
        }
    }
}
