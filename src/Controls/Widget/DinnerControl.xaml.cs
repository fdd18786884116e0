/*
 * Lets a user pick a park and a company in it, enter a name and remark, and send a dinner order
 * over the project's LSTP connection. Init loads the parks and preselects the one given through
 * ParkId. It then loads that park's companies and preselects the one given through CompanyId, and
 * changing the park reloads the companies. Requests run asynchronously, and their handlers move to
 * the UI thread with Dispatcher.Invoke before touching controls or showing messages. A successful
 * order raises OnDinnerCallback.
 */
using FPet.Global;
using FPet.Global.Windows;
using FySystem.Extension;
using FySystem.IO;
using FySystem.Net.LSTP;
using Models.DTO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FPet.Controls.Widget
{
    /// <summary>
    /// DinnerControl.xaml 的交互逻辑
    /// </summary>
    public partial class DinnerControl : UserControl
    {
        private List<IdValue>? _parks;
        private List<IdValue>? _companys;
        private string _parkId = string.Empty;
        private string _eid = string.Empty;
        /// <summary>
        /// Reading returns the selected park's id, or an empty string when nothing is selected.
        /// Writing only stores the id that Init later tries to select, so the value set is not read
        /// back until Init has found and selected it.
        /// </summary>
        public string ParkId
        {
            get
            {
                if (cboPark.SelectedValue != null)
                {
                    return ((IdValue)cboPark.SelectedValue).id;
                }
                return "";
            }
            set => _parkId = value;
        }
        /// <summary>
        /// Same split as ParkId: the setter stores the id to preselect, and the getter reports the
        /// combo box's current choice.
        /// </summary>
        public string CompanyId
        {
            get
            {
                if (cboCompany.SelectedValue != null)
                {
                    return ((IdValue)cboCompany.SelectedValue).id;
                }
                return "";
            }
            set => _eid = value;
        }
        public string UserName
        {
            get => txtName.Text;
            set => txtName.Text = value;
        }
        public string Remark
        {
            get => txtRemark.Text;
            set => txtRemark.Text = value;
        }
        public Action<DinnerControl>? OnDinnerCallback { get; set; }
        public DinnerControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Companies are requested only after the parks arrive and a park is selected, because
        /// GetCompanys is passed the selected ParkId.
        /// </summary>
        public void Init()
        {
            try
            {
                GetParks(() =>
                {
                    if (!_parks.IsNullOrEmpty())
                    {
                        cboPark.SelectedValue = FindItem(_parks, _parkId);
                    }
                    GetCompanys(ParkId, () =>
                    {
                        if (!_companys.IsNullOrEmpty())
                        {
                            cboCompany.SelectedValue = FindItem(_companys, _eid);
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns the first item whose id matches exactly. It returns null for a null or empty
        /// list, a blank id, or no match, and that null leaves the combo box without a selection.
        /// </summary>
        private IdValue? FindItem(List<IdValue>? sources, string id)
        {
            IdValue? val = null;
            try
            {
                if (sources.IsNullOrEmpty())
                {
                    return null;
                }
                if (string.IsNullOrWhiteSpace(id))
                {
                    return null;
                }
                foreach (var item in sources)
                {
                    if (item.id == id)
                    {
                        val = item;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return val;
        }

        /// <summary>
        /// The callback runs only when the status is 0 and the body is not null. On an error status
        /// a message is shown and the later steps of Init do not run. Each row's id and pname
        /// fields become a list entry.
        /// </summary>
        private void GetParks(Action callback)
        {
            try
            {
                ProjResources.Client.LSTPConnection.BeginCall(new LSTPWebRequest("/apidinner/getparks"), (LSTPResponse response) =>
                {
                    if (response.Status != 0)
                    {
                        Dispatcher.Invoke(() => {
                            MessageBox.Show(response.Error);
                        });
                        return;
                    }
                    if (!response.Body.IsCSonNull)
                    {
                        // A new list and a fresh ItemsSource on each response replace the combo
                        // box's contents rather than adding to them.
                        _parks = new List<IdValue>();
                        foreach (CSon item in response.Body.Values)
                        {
                            _parks.Add(new IdValue
                            {
                                id = item["id"].StringValue,
                                value = item["pname"].StringValue
                            });
                        }
                        Dispatcher.Invoke(() => {
                            cboPark.ItemsSource = _parks;
                            callback?.Invoke();
                        });
                    }
                });
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Sends the park id in an object body and maps each row's id and ename fields. The
        /// callback follows the same rules as in GetParks.
        /// </summary>
        private void GetCompanys(string parkId, Action callback)
        {
            try
            {
                CSon data = new(CSon.CSonTypes.Object);
                data.Add("id", parkId);
                ProjResources.Client.LSTPConnection.BeginCall(new LSTPWebRequest("/apidinner/getenterprises") { 
                    Body = data
                }, (LSTPResponse response) =>
                {
                    if (response.Status != 0)
                    {
                        Dispatcher.Invoke(() => {
                            MessageBox.Show(response.Error);
                        });
                        return;
                    }
                    if (!response.Body.IsCSonNull)
                    {
                        _companys = new List<IdValue>();
                        foreach (CSon item in response.Body.Values)
                        {
                            _companys.Add(new IdValue
                            {
                                id = item["id"].StringValue,
                                value = item["ename"].StringValue
                            });
                        }
                        Dispatcher.Invoke(() => {
                            cboCompany.ItemsSource = _companys;
                            callback?.Invoke();
                        });
                    }
                });
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// A cleared selection makes no request. Otherwise the new park's companies are loaded, and
        /// the stored company id is selected if that park has it.
        /// </summary>
        private void cboPark_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var obj = cboPark.SelectedValue;
                if (obj == null)
                {
                    return;
                }
                IdValue item = (IdValue)obj;
                GetCompanys(item.id, () =>
                {
                    if (!_companys.IsNullOrEmpty())
                    {
                        cboCompany.SelectedValue = FindItem(_companys, _eid);
                    }
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnDinner_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Throwing here hands the message to this method's own catch, which shows it, so
                // no request is sent without a company.
                if (string.IsNullOrWhiteSpace(CompanyId))
                {
                    throw new Exception("请选择企业~");
                }
                CSon data = new (CSon.CSonTypes.Object);
                data.Add("eid", CompanyId);
                // An empty uid is sent when ProjUtils.User is null.
                data.Add("uid", ProjUtils.User == null ? "" : ProjUtils.User.id);
                data.Add("name", UserName);
                data.Add("remark", Remark);
                ProjResources.Client.LSTPConnection.BeginCall(new LSTPWebRequest("/apidinner/dinner") { 
                    Body = data
                }, (LSTPResponse response) =>
                {
                    // Both outcomes touch the UI, so the whole handler runs on the UI thread.
                    // OnDinnerCallback is raised only after the success message.
                    Dispatcher.Invoke(() => {
                        if (response.Status != 0)
                        {
                            MessageBox.Show(response.Error);
                            return;
                        }
                        MessageBox.Show("点餐成功~");
                        OnDinnerCallback?.Invoke(this);
                    });
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnWeb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The console address is built from the IP that ProjResources returns and is
                // handed to the shell to open.
                string ip = ProjResources.GetIP().ToString();
                string url = $"http://{ip}:8082/dinners/console";
                Process.Start("explorer.exe", url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
