/*
 * Makes a map point into a capturable objective whose geometry and timing come from a
 * ControlPointSetup. Capture progress is accumulated per team one second at a time, and ring
 * colors are derived from that progress. SetTeams must be called before TakeOver1Second or
 * CalculateControlPointColor, since both read the progress array it allocates.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;

namespace Prilerel.MiniMapBase
{
    public class ControlPoint : MapPoint
    {
        public static Vector4 ControlPointNeutralColor = Color.Yellow.ToVector4();
        /// <summary>
        /// Indexed by team ID, so only teams 0 and 1 have colors.
        /// </summary>
        public static Vector4[] ControlPointTeamColors = new Vector4[]
            {
                new Vector4(0.2f, 0.2f, 1f, 1f),
                new Vector4(1f, 0.2f, 0.2f, 1f)
            };

        private ControlPointSetup controlPointSetup;
        /// <summary>
        /// Read from the setup on every access rather than from the base class field.
        /// </summary>
        public override Vector3 Position
        {
            get
            {
                return controlPointSetup.Position;
            }
        }

        private StringBuilder name;
        public StringBuilder Name
        {
            get
            {
                return name;
            }
            private set
            {
                name = value;
            }
        }

        public float[] PossessionPointsPerSecond
        {
            get
            {
                return controlPointSetup.PossessionPointsPerSecond;
            }
        }

        public float[] ConversionValue
        {
            get
            {
                return controlPointSetup.ConversionValue;
            }
        }

        public float SphereRadius
        {
            get
            {
                return controlPointSetup.SphereRadius;
            }
        }

        public float CylinderRadius
        {
            get
            {
                return controlPointSetup.CylinderRadius;
            }
        }

        public float TimeToConvert
        {
            get
            {
                return controlPointSetup.TimeToConvert;
            }
        }

        private float[] timeConvertDegree;

        /// <summary>
        /// The larger of the two radii; for example, sphere 5 and cylinder 8 give 8.
        /// </summary>
        public override float Radius
        {
            get
            {
                return Math.Max(SphereRadius, CylinderRadius);
            }
        }

        public void SetTeams(int teamCount)
        {
            timeConvertDegree = new float[teamCount];
        }

        /// <summary>
        /// Вычисляет накопление влияния на контрольную точку в течении
        /// одной секунды
        /// </summary>
        /// <param name="teamIndex">ID команды, забирающий контрольную точку</param>
        public bool TakeOver1Second(int teamIndex)
        {
            // The taking team gains 1 and every other team loses 1, floored at 0. With
            // TimeToConvert 3 and progress [2, 0], three calls for team 1 give [1, 1], [0, 2] and
            // [0, 3]. The last call reaches 3, so the point converts.
            for (int i = 0; i < timeConvertDegree.Length; i++)
            {
                if (i == teamIndex)
                    timeConvertDegree[i]++;
                else
                    timeConvertDegree[i] = Math.Max(0, timeConvertDegree[i] - 1);
            }
            if (timeConvertDegree[teamIndex] >= TimeToConvert)
            {
                // On conversion all progress is cleared and the new owner is left at the full
                // value, so rivals restart from zero. A further call for the same owner reaches
                // the threshold again and returns true again.
                Array.Clear(timeConvertDegree, 0, timeConvertDegree.Length);
                timeConvertDegree[teamIndex] = TimeToConvert;
                TeamID = teamIndex;
                return true;
            }
            return false;
        }

        public void CalculateControlPointColor(int playerTeamID,
            out Vector4 startColor, out Vector4 pulseToColor)
        {
            // A First of -1 means no team leads, which counts as zero progress.
            TopIndexOrder curOrder = TopOrderArray.GetOrder(timeConvertDegree);
            var curTopIndex = curOrder.First;
            float maxDegree = curTopIndex != -1 ? timeConvertDegree[curTopIndex] : 0;
            // The leader's fraction of conversion; for example, 1.5 of 3 seconds gives 0.5,
            // halfway from the owner's ring color to the pulse target. The pulse moves toward
            // neutral when nobody leads, toward the player's team color when that team leads, and
            // otherwise toward team (playerTeamID + 1) % 2.
            float theta = maxDegree / TimeToConvert;

            // Устанавливаем начальный цвет кольца по текущему владельцу
            if (TeamID == -1)
                startColor = ControlPointNeutralColor;
            else
                startColor = ControlPointTeamColors[TeamID];

            // Устанавливаем цвет пульсации
            if (curTopIndex == -1)
                pulseToColor = Vector4.Lerp(startColor, ControlPointNeutralColor, theta);
            // Конвертится в цвета игрока
            else if (curTopIndex == playerTeamID)
                pulseToColor = Vector4.Lerp(startColor, ControlPointTeamColors[playerTeamID], theta);
            // Конвертится в цвета врага
            else
                pulseToColor = Vector4.Lerp(startColor, ControlPointTeamColors[(playerTeamID + 1) % 2], theta);

        }

        /// <summary>
        /// A base team ID of -1 marks the point neutral until TakeOver1Second assigns an owner.
        /// </summary>
        public ControlPoint(ControlPointSetup setup, int uniqueID)
            : base(setup.Position, MapPointType.ControlPoint, uniqueID, -1)
        {
            this.controlPointSetup = setup;
            Name = new StringBuilder(setup.Name);
        }
    }
}
