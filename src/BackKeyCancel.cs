/*
 * Holds back presses of the back key for a short time after each arrival on a page, so a quick run
 * of presses cannot carry the user past it. NavigatedTo sets the flag and starts a 0.8-second
 * timer, and the first tick clears the flag and stops the timer. Initialize must run before
 * NavigatedTo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Windows.Threading;

namespace WebAxsW
{
    // BackKey連打によるアプリ終了防止クラス
    public class BackKeyCancel
    {
        private DispatcherTimer _backCancelTimer;
        private bool _isBackCancel = true;

        public void Initialize()
        {
            _backCancelTimer = new DispatcherTimer();
            _backCancelTimer.Interval = TimeSpan.FromSeconds(0.8);
            _backCancelTimer.Tick += BackCancelTimer_Tick;
        }

        public void NavigatedTo(NavigationEventArgs e)
        {
            _isBackCancel = true;
            _backCancelTimer.Start();
        }

        public bool BackKeyPress(CancelEventArgs e)
        {
            if (_isBackCancel)
            {
                e.Cancel = true;
            }

            // True tells the caller the press was already cancelled and it should do nothing more.
            return _isBackCancel;
        }

        private void BackCancelTimer_Tick(object sender, EventArgs e)
        {
            _backCancelTimer.Stop();
            _isBackCancel = false;
        }
    }
}
