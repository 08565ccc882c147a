/*
 * Converts a plugin id string to whatever the output manager returns as its title. Converting back
 * turns a selected OutputViewModel into its OutputId, or into None's id "0" when nothing is
 * selected. The manager is resolved once, when the converter is created.
 */
using System;
using System.Globalization;
using static ObsaDex.DependencyInjection.Dependency;
using System.Windows;
using System.Windows.Data;

namespace SnagitCommonDotNet.Outputs
{
    [ValueConversion(typeof(string), typeof(OutputViewModel))]    
    public class PluginIdToOutputTitleConverter : IValueConverter
    {
        private readonly IOutputManager _outputManager = DependencyContainer.Resolve<IOutputManager>();

        public object Convert(object value, Type targetType,
                                    object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a string. A null value passes through to
            // the manager.
            string pluginId = (string)value;            
            return _outputManager.GetOutputTitleById(pluginId);
        }

        public object ConvertBack(object value, Type targetType,
                                object parameter, CultureInfo culture)
        {
            // The cast throws for any non-null value that is not an OutputViewModel.
            var item = (OutputViewModel)value;
            if (item == null)
            {
                return OutputViewModel.None.OutputId;
            }

            return item.OutputId;
        }
    }
    
}
