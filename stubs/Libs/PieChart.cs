// Stands in for the ChartAndGraph pie chart: keeps the value of each category instead of drawing it.
using System.Collections.Generic;
using UnityEngine;

namespace ChartAndGraph
{
    public class PieChart : MonoBehaviour
    {
        public class PieData
        {
            // Category name to value.
            public readonly Dictionary<string, double> Values = new Dictionary<string, double>();

            public void SetValue(string category, double value)
            {
                Values[category] = value;
            }
        }

        private readonly PieData dataSource = new PieData();

        public PieData DataSource { get { return dataSource; } }
    }
}
