/*
 * Sets the attached element's visibility once, when the behavior attaches, from the feature switch
 * service resolved out of the global container: enabled shows the element, disabled collapses it.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;
using SnagitCommonDotNet.FeatureSwitch;
using ObsaDex.DependencyInjection;

namespace SnagitCommonDotNet.Behaviors
{ 
    public class FeatureSwitchVisibilityBehavior : Behavior<UIElement>
    {
        public SwitchedFeature FeatureSwitch
        {
            private get; set;
        }

        protected override void OnAttached()
        {
            var featureSwitchService = Dependency.DependencyContainer.Resolve<IFeatureSwitch>();

            if (AssociatedObject != null)
            {
                // This runs only at attach time, so later changes to the switch do not update the
                // element.
                AssociatedObject.Visibility = featureSwitchService.IsFeatureEnabled(FeatureSwitch) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
