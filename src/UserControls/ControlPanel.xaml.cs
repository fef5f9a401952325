/*
 * A playback control bar that raises events for play, pause, next, previous and volume changes
 * instead of acting on any player itself. The play/pause toggle decides which event to fire from
 * its checked state, and SetPlay lets the host sync that state without a click. The volume slider
 * is shown or hidden by IsShowVolume, toggled by the volume button, and hidden again when it loses
 * focus.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;

namespace ZalteTec.UserControls
{
    public sealed partial class ControlPanel : UserControl
    {
        public ControlPanel()
        {
            this.InitializeComponent();
        }
        public event RoutedEventHandler PlayEvent;
        public event RoutedEventHandler PauseEvent;

        public event RoutedEventHandler PlayNext;
        public event RoutedEventHandler PlayPrev;
        public event EventHandler VolumeChanged;

        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(ControlPanel), new PropertyMetadata(false, new PropertyChangedCallback(ControlPanel.IsPlayingChanged)));

        private static void IsPlayingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool value = (bool)e.NewValue;
        }

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        private void ControlPanel_Loaded(object sender, RoutedEventArgs e)
        {
        }



        private bool _isShowVolume;
        /// <summary>
        /// Sets one Visibility on both the slider and its icon at once; the button and focus
        /// handlers later change only the slider.
        /// </summary>
        public bool IsShowVolume { set { _isShowVolume = value; VolumeSlider.Visibility = volumeIcon.Visibility = value ? Visibility.Visible : Visibility.Collapsed; } get { return _isShowVolume; } }

        private void VolumeSlider_LostFocus(object sender, RoutedEventArgs e)
        {
            this.VolumeSlider.Visibility = Visibility.Collapsed;
        }
        private void LastButton_Click(object sender, RoutedEventArgs e)
        {
            if (PlayPrev != null)
            {
                PlayPrev(sender, e);
            }
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only a definite true means play; false or null
            // falls through to pause.
            if (btnPlayPause.IsChecked == true)
            {
                if (PlayEvent != null)
                {
                    PlayEvent(sender, e);
                }
            }
            else if (PauseEvent != null)
            {
                PauseEvent(sender, e);
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (PlayNext != null)
            {
                PlayNext(sender, e);
            }
        }

        public void SetPlay(bool isPlaying)
        {
            // Changes the checked state directly; this fires no Click, so no Play or Pause event
            // is raised.
            this.btnPlayPause.IsChecked = isPlaying;
        }
        private void VolumeButton_Click(object sender, RoutedEventArgs e)
        {
            this.VolumeSlider.Visibility = this.VolumeSlider.Visibility == Windows.UI.Xaml.Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

        }

        private void VolumeSlider_ValueChanged(object sender, Windows.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            //不断触发。慎用
            if (this.VolumeChanged != null)
            {
                // The slider's current value is passed in the sender slot with null event args, so
                // handlers must cast the sender to double.
                VolumeChanged(this.VolumeSlider.Value, null);
            }
        }

    }
}
