/*
 * Shows the current pet's details: a picture chosen at construction, name and rank texts, bars for
 * life and living values, attribute numbers, status, mood and experience. The constructor and
 * ShowPetPropertiesFromApi both end in ShowPetProperties, which reads a single ClientProperties
 * object. ShowPetPropertiesFromApi parses the pet from a server payload, stores it in the shared
 * ProjUtils.Pet and then redraws from it.
 */
using FPet.Global;
using FySystem.Extension;
using FySystem.IO;
using Models.DTO;
using Models.Entities;
using System;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace FPet.Controls.Widget
{
    /// <summary>
    /// PetControl.xaml 的交互逻辑
    /// </summary>
    public partial class PetControl : UserControl
    {
        /// <summary>
        /// An image is chosen only for category "0", and the user's sex selects which one. Other
        /// categories leave the file name empty and set no image.
        /// </summary>
        public PetControl()
        {
            InitializeComponent();

            string gifName = string.Empty;
            if (ProjUtils.Pet.Category == "0")
            {
                if (ProjUtils.User.sex == "g")
                {
                    gifName = "ali_gg_main.gif";
                }
                else
                {
                    gifName = "ali_mm_main.gif";
                }
            }

            if (gifName != string.Empty)
            {
                // The image file is read from the imgs/pet folder under the application's base
                // directory.
                imgPet.Source = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "imgs/pet/" + gifName));
            }

            ShowPetProperties(ProjUtils.Pet);
        }

        /// <summary>
        /// Bars take the Final values as their maxima and the Acture values as their current
        /// levels. Any exception, such as one from a null nested property object, is shown in a
        /// message box instead of propagating.
        /// </summary>
        public void ShowPetProperties(ClientProperties pet)
        {
            try
            {
                // A null pet leaves every field showing its previous content.
                if (pet == null)
                {
                    return;
                }
                //基本信息
                txtPName.Text = pet.Nickname;
                txtPJingjie1.Text = pet.Jingjie;
                txtPJingjie2.Text = pet.Level;
                txtPLRemark.Text = pet.Remark;
                //生命
                barTili.MaxValue = pet.FinalLifeProperties.tili;
                barTili.Value = pet.ActureLifeProperties.tili;
                barYaoyuan.MaxValue = pet.FinalLifeProperties.yaoyuan;
                barYaoyuan.Value = pet.ActureLifeProperties.yaoyuan;
                //生活
                barWenbao.MaxValue = pet.FinalLiveProperties.wenbao;
                barWenbao.Value = pet.ActureLiveProperties.wenbao;
                barQinjie.MaxValue = pet.FinalLiveProperties.qingjie;
                barQinjie.Value = pet.ActureLiveProperties.qingjie;
                // The mood bar and the mood text set further down both read jiankang.
                barXinqing.MaxValue = pet.FinalLiveProperties.jiankang;
                barXinqing.Value = pet.ActureLiveProperties.jiankang;
                //一级属性
                txtTige.Text = pet.FinalFirstProperties.tige.ToString();
                txtZhihui.Text = pet.FinalFirstProperties.zhihui.ToString();
                txtLiliang.Text = pet.FinalFirstProperties.liliang.ToString();
                txtDingli.Text = pet.FinalFirstProperties.dingli.ToString();
                txtShenfa.Text = pet.FinalFirstProperties.shenfa.ToString();
                //二级属性
                txtNeigong.Text = pet.FinalSecondProperties.neigong.ToString();
                txtWaigong.Text = pet.FinalSecondProperties.waigong.ToString();
                txtNeifang.Text = pet.FinalSecondProperties.neifang.ToString();
                txtWaifang.Text = pet.FinalSecondProperties.waifang.ToString();
                txtMingzhong.Text = pet.FinalSecondProperties.mingzhong.ToString();
                txtShanbi.Text = pet.FinalSecondProperties.shanbi.ToString();
                txtBaoji.Text = pet.FinalSecondProperties.baoji.ToString();
                txtBaofang.Text = pet.FinalSecondProperties.baofang.ToString();
                //状态
                switch (pet.Status)
                {
                    case "0": txtStatus.Text = "状态：空闲"; break;
                    case "1": txtStatus.Text = "状态：打工"; break;
                    case "2": txtStatus.Text = "状态：学习"; break;
                    default: txtStatus.Text = "状态：--"; break;
                }
                // Mood bands are 80 and above, 40 to 79, and below 40; a jiankang of 65, for
                // example, selects the middle text.
                if (pet.ActureLiveProperties.jiankang >= 80)
                {
                    txtXinqing.Text = "心情：嘻唰唰";
                }
                else if (pet.ActureLiveProperties.jiankang >= 40 && pet.ActureLiveProperties.jiankang < 80)
                {
                    txtXinqing.Text = "心情：一般般";
                }
                else if (pet.ActureLiveProperties.jiankang < 40)
                {
                    txtXinqing.Text = "心情：惨兮兮";
                }
                //经验
                txtPJingyan.Text = $"经验：{pet.Jingyan}/{pet.NextJingyan}";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        internal void ShowPetPropertiesFromApi(CSon? data)
        {
            // The whole update runs on the UI thread, so callers on other threads can call this
            // method directly.
            Dispatcher.Invoke(() => {
                try
                {
                    if (data == null)
                    {
                        return;
                    }
                    if (!data.IsContainKey("mpet"))
                    {
                        return;
                    }
                    // The "mpet" entry holds the pet as a JSON string. The relaxed encoder option
                    // only affects writing, so parsing behaves as it would with the defaults.
                    ClientProperties pet = JsonSerializer.Deserialize<ClientProperties>(data["mpet"].StringValue, new JsonSerializerOptions
                    {
                        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                    });
                    // The parsed pet replaces the shared ProjUtils.Pet before it is displayed, so
                    // other code that reads ProjUtils.Pet sees the new values.
                    ProjUtils.Pet = pet;
                    ShowPetProperties(ProjUtils.Pet);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            });
        }
    }
}
