/*
 * Exposes the image object passed as the ImageProperty navigation parameter to the image panel.
 * OnNavigatedTo builds everything: name, path, brightness and contrast are two-way synchronised
 * properties, IsEffectEnabled is a one-way copy of the model's IsBitmap, and
 * ChangeImagePathCommand calls the model's ChangeImage. Until navigation these properties are
 * null.
 */
using PrinoRa.Wpf.Model;
using PrinoRa.Wpf.Properties.Resx;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace PrinoRa.Wpf.ViewModels
{
    public class ImagePropertyViewModel : ObjectPropertyViewModel
    {
        PtImageObjectProperty _imageObjectProperty;

        public override PtObjectType ObjectType => PtObjectType.Image;

        public override string Header => Resource.ELblObjPnlImageImage;

        public ReactiveProperty<bool> IsEffectEnabled { get; set; }
        
        // ファイルパス
        public ReactiveProperty<string> SelectedImageName { get; set; }
        public ReactiveProperty<string> SelectedImagePath { get; set; }

        // 明度、コントラスト
        public ReactiveProperty<int> SelectedBrightness { get; set; }
        public ReactiveProperty<int> SelectedContrast { get; set; }

        /// <summary>
        /// Write-only pass-through to the model's ParameterChanging; it needs a prior navigation,
        /// since the model field is set only there.
        /// </summary>
        public bool PreviewValueChanging { set => _imageObjectProperty.ParameterChanging = value; }

        // 変更ボタンクリックコマンド
        public ReactiveCommand ChangeImagePathCommand { get; set; }

        public ImagePropertyViewModel() : base(false) {
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // The as cast gives null when the parameter is missing or of another type, and the
            // next lines would then fail, so navigation must pass it.
            _imageObjectProperty = navigationContext.Parameters["ImageProperty"] as PtImageObjectProperty;

            // Brightness and contrast apply to bitmaps only.
            IsEffectEnabled = _imageObjectProperty.ObserveProperty(x => x.IsBitmap).ToReactiveProperty().AddTo(_disposables);
            SelectedImageName = _imageObjectProperty.ToReactivePropertyAsSynchronized(x => x.ImageName).AddTo(_disposables);
            SelectedImagePath = _imageObjectProperty.ToReactivePropertyAsSynchronized(x => x.ImagePath).AddTo(_disposables);
            SelectedBrightness = _imageObjectProperty.ToReactivePropertyAsSynchronized(x => x.Brightness).AddTo(_disposables);
            SelectedContrast = _imageObjectProperty.ToReactivePropertyAsSynchronized(x => x.Contrast).AddTo(_disposables);
            ChangeImagePathCommand = new ReactiveCommand().WithSubscribe(_imageObjectProperty.ChangeImage).AddTo(_disposables);
            // A null name tells bindings that every property changed, since all of them were
            // replaced.
            RaisePropertyChanged(null);
        }
    }
}
