using System;
using System.Collections.Generic;
using System.Data;

namespace Raldatro.Trace
{
    public class TraceLevelSettings
    {
        private readonly Dictionary<string, TraceSetting> _settings = new Dictionary<string, TraceSetting>();
        /// <summary>
        /// Classes seen before any SetGlobalLevel call start at UseDefault.
        /// </summary>
        private TraceLevel _globalLevel = TraceLevel.UseDefault;

        public TraceLevel GlobalLevel
        {
            get { return _globalLevel; }
        }

        /// <summary>
        /// The global level replaces every stored per-class level. Classes seen later start from it
        /// through GetSetting.
        /// </summary>
        public void SetGlobalLevel(TraceLevel level)
        {
            lock (_settings)
            {
                _globalLevel = level;
                foreach (TraceSetting setting in _settings.Values)
                {
                    setting.Level = level;
                }
            }
        }

        public void SetLevel(string className, TraceLevel level)
        {
            lock (_settings)
            {
                TraceSetting setting;
                if (_settings.TryGetValue(className, out setting))
                {
                    setting.Level = level;
                }
                else
                {
                    Type t = WTrace.FindTraceableClass(className);
                    TraceableAttribute attr = WTrace.GetTraceableAttribute(t);
                    // A new entry is keyed by the name exactly as given. GetSetting also tries the
                    // short name, so either form matches.
                    _settings[className] = new TraceSetting(className, level, attr.DefaultLevel, attr.DisplayFilter, attr.Description);
                }
            }
        }

        public TraceSetting GetSetting(Type t)
        {
            lock (_settings)
            {
                TraceSetting setting;
                // FullName is tried first, then the short name, so entries made by SetLevel under
                // either form are found.
                if (_settings.TryGetValue(t.FullName, out setting) || _settings.TryGetValue(t.Name, out setting))
                {
                    return setting;
                }
                TraceableAttribute attr = WTrace.GetTraceableAttribute(t);
                // The new setting is stored under FullName, so the attribute lookup happens only
                // once per type.
                setting = new TraceSetting(t.FullName, _globalLevel, attr.DefaultLevel, attr.DisplayFilter, attr.Description);
                _settings[t.FullName] = setting;
                return setting;
            }
        }

        public void SetMultipleTraceLevels(DataSet levels)
        {
            foreach (DataRow row in levels.Tables[0].Rows)
            {
                // Each row takes the lock on its own. The Level number is cast to TraceLevel
                // without a range check, and DBNull as Class becomes an empty string.
                SetLevel(Convert.ToString(row["Class"]), (TraceLevel)Convert.ToInt32(row["Level"]));
            }
        }

        public DataSet GetAsDataSet()
        {
            DataSet ds = TraceSettings.CreateLevelsDataSet();
            lock (_settings)
            {
                foreach (TraceSetting setting in _settings.Values)
                {
                    // The effective level is exported, not the stored one. Column order must match
                    // CreateLevelsDataSet.
                    ds.Tables[0].Rows.Add(setting.ClassName, (int)setting.EffectiveLevel, setting.Description);
                }
            }
            return ds;
        }

        public DataSet GetSettingAsDataSet(string className)
        {
            DataSet ds = TraceSettings.CreateLevelsDataSet();
            lock (_settings)
            {
                TraceSetting setting;
                // An unknown class name yields an empty table rather than an error.
                if (_settings.TryGetValue(className, out setting))
                {
                    ds.Tables[0].Rows.Add(setting.ClassName, (int)setting.EffectiveLevel, setting.Description);
                }
            }
            return ds;
        }
    }
}
