/*
 * Serializable background setting with a color and a mask flag. Color starts as Color(255, 255,
 * 255) and Masked as false. Each setter stores into the property's backing field through the field
 * keyword and raises a change notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using LibLbx;

namespace PrinoRa.Wpf.Model.Serialize
{
    [Browsable(false)]
    [DataContract(Namespace = "")]
    public partial class BackgroundColor : INotifyPropertyChanged
    {
        /// <summary>
        /// 色を取得・設定します。
        /// </summary>
        [DataMember]
        public Color Color
        {
            get;
            set
            {

                // No equality check here, so assigning the current value still raises
                // PropertyChanged, unlike Frame.Selected.
                field = value;
                OnPropertyChanged();
            }
        } = new Color(255, 255, 255);

        /// <summary>
        /// マスクするかどうかを取得・設定します。
        /// </summary>
        [DataMember]
        public bool Masked
        {
            get;
            set
            {

                field = value;
                OnPropertyChanged();
            }
        }
    }
}
