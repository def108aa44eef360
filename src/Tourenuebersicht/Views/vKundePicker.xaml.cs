/*
 * A customer picker window that refreshes its list in the background once filter input has been
 * quiet for a while. Each filter change restarts a 500 ms DispatcherTimer. On a tick with the
 * BackgroundWorker idle, the timer is switched off and the worker calls GetKunden with the
 * dispatcher and the shared view model. On completion, the results replace the contents of
 * Objekte. Closing only hides the window unless ForceClose has set shutdown, so the same instance
 * and its filter can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;

namespace zenlera.Vending.Tourenuebersicht.Views
{
    /// <summary>
    /// Interaction logic for vKundePicker.xaml
    /// </summary>
    public partial class vKundePicker : Window
    {
        private ViewModels.vmKundePicker vmKundePicker = new ViewModels.vmKundePicker();
        private readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Not started in the constructor; only filter changes and the refresh command start it.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        private bool shutdown = false;

        public vKundePicker()
        {
            InitializeComponent();

            this.DataContext = vmKundePicker;

            cmbFilter.ItemsSource = Enum.GetValues(typeof(ViewModels.vmKundePicker.FilterArten)).Cast<ViewModels.vmKundePicker.FilterArten>();
            cmbFilter.SelectedIndex = 0;

            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;

            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += new EventHandler(timer_Tick);
        }

        public void Show(Window _Owner)
        {
            this.Owner = _Owner;
            this.Show();
            this.Activate();
        }

        /// <summary>
        /// While a load is running the tick returns with the timer still on, so the newer filter is
        /// loaded on a later tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (backgroundWorker.IsBusy)
                return;

            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = AppCore.DBLayer.GetKunden(this.Dispatcher, this.vmKundePicker);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // On error the list keeps its previous contents.
                e.Error.Show(Title);
                return;
            }
            // RunWorkerCompleted is raised on the thread that started the worker, here the
            // dispatcher thread of the timer, so Objekte is changed on the UI thread.
            vmKundePicker.Objekte.Clear();
            foreach (vmObjekt item in (List<vmObjekt>)e.Result)
                vmKundePicker.Objekte.Add(item);
        }

        /// <summary>
        /// Without shutdown set, the close is cancelled and the window only hidden; ForceClose is
        /// the only way to really close it.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!shutdown)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        public void ForceClose()
        {
            this.shutdown = true;
            this.Close();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
			switch (e.Key)
			{
				case Key.Escape:
				{
					e.Handled = true;
					// Goes through Window_Closing, so Escape only hides the picker.
					this.Close();
				    break;
				}

				default:
					break;
			}
        }

        /// <summary>
        /// Stop then Start resets the countdown. With a key every 200 ms, no load runs until 500 ms
        /// after the last key.
        /// </summary>
        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.timer.Stop();
            this.timer.Start();
        }

        private void cmbFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.timer.Stop();
            this.timer.Start();
        }

        private void chk_CheckChanged(object sender, RoutedEventArgs e)
        {
            this.timer.Stop();
            this.timer.Start();
        }

        private void mniRefresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.timer.Stop();
            this.timer.Start();
        }
    }
}
