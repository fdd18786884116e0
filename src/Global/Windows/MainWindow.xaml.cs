/*
 * Publishes its pet and ordering controls to shared statics, fills the ordering control from
 * settings and saves the control's fields back on each callback. A button click shows the widget
 * held in that button's Tag and hides the rest.
 */
using FPet.Controllers;
using FPet.Controls;
using System;
using System.Windows;
using System.Windows.Input;

namespace FPet.Global.Windows
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            try
            {
                ProjUtils.CtlPet = this.ctlPet;
                ApiDinnerController.DinnerCtl = this.ctlDinner;
                this.ctlDinner.ParkId = ProjResources.Settings.ParkId;
                this.ctlDinner.CompanyId = ProjResources.Settings.CompanyId;
                this.ctlDinner.UserName = ProjResources.Settings.DinnerUserName;
                // Persists the control's three fields on each callback; a save failure only shows
                // a message.
                this.ctlDinner.OnDinnerCallback = (ctl) =>
                {
                    try
                    {
                        ProjResources.Settings.ParkId = ctl.ParkId;
                        ProjResources.Settings.CompanyId = ctl.CompanyId;
                        ProjResources.Settings.DinnerUserName = ctl.UserName;
                        ProjResources.Settings.Save();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                };
                // Init is called last, so the control already holds the saved ids and the
                // callback.
                this.ctlDinner.Init();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 只显示按钮对应的控件，其余 Hidden
        /// </summary>
        private void BlurButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (UIElement widget in this.grdWidgets.Children)
                widget.Visibility = widget == (UIElement)((BlurButton)sender).Tag ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
