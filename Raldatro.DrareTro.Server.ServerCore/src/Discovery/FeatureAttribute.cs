/*
 * Marks a class with one or more feature names, read back through FeatureName;
 * IQDatasetEnabledCommandHandlers uses it for the commands feature.
 */
using System;

namespace Raldatro.DrareTro.Server.ServerCore.Discovery
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FeatureAttribute : Attribute
    {
        private string _featureName = string.Empty;
        public FeatureAttribute(string name)
        {
            _featureName = name;
        }

        public string FeatureName
        {
            get { return _featureName; }
        }
    }
}
