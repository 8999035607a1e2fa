/*
 * Models one layer of an image document: an image layer when it holds a native image source,
 * otherwise an adjustment layer, with opacity, blending, filter group, mask, lens parameters and
 * transform. State and MaskState are Guids replaced on each content or brush change, so other code
 * can tell whether cached renders still match. History restores them through the SetFromHistory
 * methods instead of making new ones. A thumbnail is built once and cached, and Clone and Copy
 * duplicate a layer with different rules for which members are shared.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;
using Common.Core.DataModels.Parameters;
using Common.Core.DTO;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using Common.Localizer.Helpers;
using MiplWrapper;

namespace Common.Core.DataModels
{
    /// <summary>
    /// Класс слоя
    /// </summary>
    public class Layer : ILayer, ILayout, ICloneable, IDisposable
    {
        private BitmapSource _imagePreview;
        private Size _thumbSize;

        /// <summary>
        /// Created empty by the main constructor; Clone and Copy keep the same dictionary as the
        /// source layer.
        /// </summary>
        public Dictionary<string, double> LayerPresetAmounts { get; set; }

        #region Properties

        /// <summary>
        /// id слоя
        /// </summary>
        public UInt32 ID { get; private set; }

        /// <summary>
        /// флаг, является ли слой RAW-файлом
        /// </summary>
        public Boolean IsRaw { get; private set; }

        /// <summary>
        /// Параметр Opacity
        /// </summary>
        public Double Opacity { get; set; }

        /// <summary>
        /// Параметр влияния группы фильтров на слой.
        /// </summary>
        public Double FiltersAmount { get; set; }

        /// <summary>
        /// Cостояние слоя: отображать/скрыть
        /// </summary>
        public LayerEnabledEnum LayerEnabled { get; set; }

        /// <summary>
        /// Тип слоя
        /// </summary>
        public LayerTypeEnum LayerType { get; private set; }

        /// <summary>
        /// Set only by the numbered constructor; layers built any other way keep 0.
        /// </summary>
        public int DisplayNumber { get; private set; }

        /// <summary>
        /// имя слоя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// "Маска" отображается только на экране
        /// </summary>
        public BitmapSource ImageMask { get; set; }

        /// <summary>
        /// Группа фильтров для слоя
        /// </summary>
        public FiltersGroupDTO FiltersGroup { get; set; }

        /// <summary>
        /// Состояние слоя относительно пресета, сохранение измененного пресета
        /// </summary>
        public Boolean IsPresetChanged { get; set; }

        /// <summary>
        /// Workspace Id
        /// </summary>
        public String WorkspaceIdentifier { get; private set; }

        /// <summary>
        /// Флаг, показывающий является ли слой скрытым
        /// </summary>
        public Boolean IsHidden { get; private set; }

        /// <summary>
        /// Состояние слоя в workspace
        /// </summary>
        public Boolean IsWorkspaceChanged { get; set; }

        /// <summary>
        /// Состояние(по картинки) 
        /// </summary>
        public Guid State { get; set; }

        /// <summary>
        /// Режим смешивания слоя
        /// </summary>
        public MiplBlendMode BlendMode { get; set; }

        public Boolean IsBlendModeChanged { get; set; }
        
        /// <summary>
        /// Ссылка на изображение
        /// </summary>
        public MiplWrapper.IMiplImage ImageSource { get; private set; }

        /// <summary>
        /// Маска для рисования на слое
        /// </summary>
        public List<Byte> Mask { get; set; }

        /// <summary>
        /// Состояние кисти на слое
        /// </summary>
        public Guid MaskState { get; private set; }

        /// <summary>
        /// Маска соответсвует состоянию слоя
        /// </summary>
        public Boolean IsMaskCached { get; private set; }

        /// <summary>
        /// Идентификатор привязки картинки к истории
        /// </summary>
        public Guid HistoryId { get; private set; }

        /// <summary>
        /// Базовый ли слой
        /// </summary>
        public Boolean IsBaseLayer { get; private set; }

        /// <summary>
        /// Имя файла в кэше
        /// </summary>
        public string CacheNameImageFile { get; set; }

        /// <summary>
        /// Режим трансформации по горизонтали и вертикали
        /// </summary>
        public ImageMappingModes ImageMappingMode { get; set; }

        /// <summary>
        /// Set only through SetLayerOriginalTextureModyfied and never cleared in this class.
        /// </summary>
        public Boolean IsOriginalTextureModyfied { get; private set; }

        /// <summary>
        /// Параметры проявки слоя
        /// </summary>
        public DevelopParameters DevelopParameters { get; set; }

        /// <summary>
        /// Параметры трансформации слоя
        /// </summary>
        public System.Windows.Media.Matrix TransformMatrix { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Adjustment layer named from the translated "Adjustment Layer" text plus the number; for
        /// example, 3 gives that text followed by " 3". With no image source, InitValues makes it
        /// the Adjustment type. DisplayNumber is set after the chained constructor has run.
        /// </summary>
        public Layer(UInt32 id, Int32 displayNumber)
            : this(id, $"{TranslatorExtension.Translate("Adjustment Layer")} {displayNumber}", String.Empty)
        {
            DisplayNumber = displayNumber;
        }

        /// <summary>
        /// Конструктор для слоя изображения
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="cacheNameImageFile"></param>
        /// <param name="imageSource"></param>
        /// <param name="isHiddenLayer"></param>
        /// <param name="isBaseLayer"></param>
        public Layer(UInt32 id, String name, String cacheNameImageFile, IMiplImage imageSource = null,
            Boolean isHiddenLayer = false, Boolean isBaseLayer = false)
        {
            ID = id;
            Name = name;
            CacheNameImageFile = cacheNameImageFile;
            // ImageSource must be set before InitValues, which reads it to choose LayerType and
            // IsRaw; with the order swapped, every layer would become an adjustment layer.
            ImageSource = imageSource;
            IsHidden = isHiddenLayer;
            IsBaseLayer = isBaseLayer;
            ImageMappingMode = ImageMappingModes.NoMappingMode;


            // InitValues also resets ImageMappingMode to NoMappingMode, so any other mapping must
            // be set after this call, as the parameters constructor does.
            InitValues();

            //Создание базового объекта FiltersGroup
            FiltersGroup = new FiltersGroupDTO
            {
                Filters = new List<IFilterDTO>(),
                LayerID = ID
            };

            LayerPresetAmounts = new Dictionary<string, double>();
        }

        /// <summary>
        /// Image layer built from load parameters. The mapping mode is applied after chaining so
        /// InitValues does not overwrite it, and HistoryId keeps the Guid made in InitValues unless
        /// the parameters carry one.
        /// </summary>
        public Layer(UInt32 id, AddImageLayerParameters parameters)
            : this(id, parameters.LayerName, parameters.FileName, parameters.MiplImage)
        {
            ImageMappingMode = parameters.ImageMappingMode;
            if (parameters.HistoryId != null)
                HistoryId = parameters.HistoryId.Value;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Устанавливает флаг оригинальный текстуры как поменянный
        /// </summary>
        public void SetLayerOriginalTextureModyfied() => IsOriginalTextureModyfied = true;


        /// <summary>
        /// Получить является ли текстура сиинтетической
        /// </summary>
        /// <returns>Является ли сиинтетической текстурой</returns>
        public bool GetIsSyntheticTexture()
        {
            // Case-insensitive suffix test on the cache file name. An adjustment layer from the
            // numbered constructor has an empty name and so yields false.
            return CacheNameImageFile.EndsWith("miplcompressedimagedata", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A new Guid marks the layer content as changed, so anything keyed on the old State no
        /// longer matches.
        /// </summary>
        public void ChangeState()
        {
            State = System.Guid.NewGuid();
        }

        /// <summary>
        /// A brush change also marks the mask as not cached until SetMaskCachedFlag or a history
        /// restore sets it again.
        /// </summary>
        public void ChangeMaskState()
        {
            MaskState = System.Guid.NewGuid();
            IsMaskCached = false;
        }

        public void SetHistoryId(Guid guid)
        {
            HistoryId = guid;
        }

        public void SetStateFromHistory(Guid guid)
        {
            State = guid;
        }

        /// <summary>
        /// A mask state taken from history counts as cached, unlike one set by ChangeMaskState.
        /// </summary>
        public void SetMaskStateFromHistory(Guid guid)
        {
            MaskState = guid;
            IsMaskCached = true;
        }

        public void SetWorkspaceId(String workspaceId)
        {
            WorkspaceIdentifier = workspaceId;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gives a new layer fresh State, HistoryId and workspace Guids and an empty MaskState, so
        /// the mask has no state until the first ChangeMaskState.
        /// </summary>
        private void InitValues()
        {
            this.DevelopParameters = new DevelopParameters();
            this.DevelopParameters.FixLensDistortion = 0.0;
            MaskState = System.Guid.Empty;
            State = Guid.NewGuid();
            HistoryId = Guid.NewGuid();
            IsMaskCached = false;
            Opacity = 1.0;
            FiltersAmount = 1.0;
            IsPresetChanged = false;
            LayerEnabled = LayerEnabledEnum.LayerEnabled;
            WorkspaceIdentifier = System.Guid.NewGuid().ToString();
            IsWorkspaceChanged = false;
            ImageMappingMode = ImageMappingModes.NoMappingMode;
            _imagePreview = null;

            // The layer type and raw flag are fixed here and are not recomputed when
            // SetImageSourceForInitialLayer later replaces the image.
            if (ImageSource == null) //ad hoc - слой корректировки
            {
                LayerType = LayerTypeEnum.Adjustment;
                IsRaw = false;
            }
            else
            {
                LayerType = LayerTypeEnum.Image;
                IsRaw = ImageSource.GetIsRaw();
            }
        }

        #endregion

        /// <summary>
        /// MemberwiseClone is shallow, so only ImageMask, FiltersGroup and DevelopParameters get
        /// their own copies. ImageSource, Mask, LayerPresetAmounts and the cached thumbnail are
        /// shared, and ID, State and every other Guid stay the same.
        /// </summary>
        public object Clone()
        {
            var newLayer = (Layer) this.MemberwiseClone();
            newLayer.ImageMask = this.ImageMask?.Clone();
            newLayer.FiltersGroup = (FiltersGroupDTO) this.FiltersGroup.Clone();
            newLayer.DevelopParameters = (DevelopParameters) this.DevelopParameters.Clone();

            return newLayer;
        }

        /// <summary>
        /// Unlike Clone, this gives the copy a new ID, a "Copy of" name and new State and
        /// MaskState, and enables it. It duplicates only DevelopParameters; FiltersGroup,
        /// ImageMask, ImageSource and the other reference members refer to the same objects as the
        /// source, and HistoryId and the workspace id are kept.
        /// </summary>
        public ILayer Copy(uint copyId)
        {
            var newLayer = (Layer)this.MemberwiseClone();
            newLayer.ID = copyId;
            newLayer.Name = this.GetCopyName();
            newLayer.MaskState = System.Guid.NewGuid();
            newLayer.State = System.Guid.NewGuid();
            newLayer.DevelopParameters = (DevelopParameters)this.DevelopParameters.Clone();
            newLayer.LayerEnabled = LayerEnabledEnum.LayerEnabled;

            return newLayer;
        }

        /// <summary>
        /// Replaces the image and name and resets lens distortion, leaving LayerType, IsRaw and any
        /// cached thumbnail as they were.
        /// </summary>
        public void SetImageSourceForInitialLayer(IMiplImage image, string layerName)
        {
            this.ImageSource = image;
            this.DevelopParameters.FixLensDistortion = 0.0;
            this.Name = layerName;
        }

        /// <summary>
        /// The first call fills the cache and remembers the size for FlipRotateImagePreview; later
        /// calls return the cached bitmap even for another size or flip-rotate. The app setting
        /// picks between the plain thumbnail and the one with raw development, and a null
        /// ImageSource makes that call yield null.
        /// </summary>
        public BitmapSource GetThumbnail(Size size, FlipRotateInfo flipRotateInfo)
        {
            _thumbSize = size;

            if (this._imagePreview == null)
            {
                
                if(Containers.AppStorages.AppSettings.IsRawDevelopApplyInLoadImage)
                    this._imagePreview = this.ImageSource?.GetThumbnail(size);
                else
                    _imagePreview = this.ImageSource?.GetThumbnailWithRawDevelop(size);
                
                if (flipRotateInfo != null)
                    this._imagePreview = FlipRotateHelper.ApplyFlipRotateTransform(this._imagePreview, flipRotateInfo);
            }
                

            return _imagePreview;
        }

        public void FlipRotateImagePreview(FlipRotateInfo info)
        {
            // An empty size means GetThumbnail was never called, so there is no preview to redo.
            if (_thumbSize == Size.Empty)
                return;

            BitmapSource image = null;
            if(Containers.AppStorages.AppSettings.IsRawDevelopApplyInLoadImage)
                image = this.ImageSource?.GetThumbnail(_thumbSize);
            else
                image = this.ImageSource?.GetThumbnailWithRawDevelop(_thumbSize);
                
            // The preview is rebuilt from the source rather than by transforming the current one,
            // so successive calls do not stack rotations; info is the full transform to show.
            this._imagePreview = FlipRotateHelper.ApplyFlipRotateTransform(image, info);
        }

        public Size GetImageSize()
        {
            // Adjustment layers have no image and report an empty size.
            return this.ImageSource?.GetSize() ?? new Size();
        }

        /// <summary>
        /// Links the filter group to the newly created preset and marks the layer as matching it.
        /// </summary>
        public void PresetCreated(IFiltersGroupDTO preset)
        {
            IsPresetChanged = false;
            FiltersGroup.Uuid = preset.Uuid;
        }

        /// <summary>
        /// Forgets the layer's preset, so no template is found through its ids any more.
        /// </summary>
        public void ClearPreset()
        {
            FiltersGroup.Uuid = null;
            FiltersGroup.LastAppliedPresetUuid = null;
        }

        public void SetMaskCachedFlag()
        {
            IsMaskCached = true;
        }

        /// <summary>
        /// Nulling ImageSource after disposing makes a second Dispose call do nothing further.
        /// </summary>
        public void Dispose()
        {
            this.ImageSource?.Dispose();
            ImageSource = null;
        }

        /// <summary>
        /// For a layer named "Sky", the result is the translated "Copy of" text, a space, then
        /// "Sky".
        /// </summary>
        private String GetCopyName()
        {
            return TranslatorExtension.Translate("Copy of") + " " + this.Name;
        }
    }
}
