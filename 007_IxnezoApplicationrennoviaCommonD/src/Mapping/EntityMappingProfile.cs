using AutoMapper;
using Ixnezo.Application.rennovia.Common.Data.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;

namespace Ixnezo.Application.rennovia.Common.Data.Mapping
{
    /// <summary>
    /// One profile holding all record-to-transfer-object maps of this data layer.
    /// </summary>
    public class EntityMappingProfile : Profile
    {
        public EntityMappingProfile()
        {
            // Everything read from a record already exists, so the transfer object is always
            // marked not new.
            this.CreateMap<Media, MediaDto>()
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ReverseMap();

            this.CreateMap<Product, ProductDto>()
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ReverseMap();

            // The required products are not copied in either direction and have to be filled in
            // separately after mapping.
            this.CreateMap<ProductCategory, ProductCategoryDto>()
                .ForMember(dest => dest.MandatoryProducts, opt => opt.Ignore()) // Explizite Behandlung erforderlich
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ReverseMap();

            this.CreateMap<MandatoryProduct, MandatoryProductDto>()
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ReverseMap();

            // On the way back the key is never copied, so a transfer object cannot overwrite or
            // invent the record's key; a new order keeps whatever key the record was created with.
            this.CreateMap<Order, OrderDto>()
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ReverseMap()
                .ForMember(dest => dest.Id, opt => opt.Ignore());

            // Same as for orders: the record key of an order item is left untouched when mapping
            // back.
            this.CreateMap<OrderItem, OrderItemDto>()
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ReverseMap()
                .ForMember(dest => dest.Id, opt => opt.Ignore());

            // These maps set no Transient value, so the transfer objects keep whatever their own
            // default is.
            this.CreateMap<PrintJob, PrintJobDto>()
                .ReverseMap();

            this.CreateMap<PrintingProfile, PrintingProfileDto>()
                .ReverseMap();

            this.CreateMap<PrintJobMedia, PrintJobMediaDto>()
                .ReverseMap();

            this.CreateMap<ProductTree, ProductTreeDto>()
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ReverseMap();

            this.CreateMap<GlobalProperty, PropertyDto>()
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ReverseMap();

            this.CreateMap<MediaCategory, MediaCategoryDto>()
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ReverseMap();

            // Copies the shared property fields first; the category and price are left for the
            // ProductCategoryProperty map to fill in afterwards.
            this.CreateMap<PropertyDto, ProductCategoryPropertyDto>()
               .ForMember(dest => dest.ProductCategoryId, opt => opt.Ignore())
               .ForMember(dest => dest.Price, opt => opt.Ignore());

            // Only the owning category and price are copied onto the transfer object; its key,
            // name, code, description, timestamps and sync fields stay as the destination already
            // holds them, so map onto a PropertyDto-filled instance rather than a new one.
            this.CreateMap<ProductCategoryProperty, ProductCategoryPropertyDto>()
                // Falsche Mappings explizit ignorieren
                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ForMember(dest => dest.Created, opt => opt.Ignore())
                .ForMember(dest => dest.Changed, opt => opt.Ignore())
                .ForMember(dest => dest.ExtRef, opt => opt.Ignore())
                .ForMember(dest => dest.LastSynced, opt => opt.Ignore())
                .ForMember(dest => dest.SyncStateId, opt => opt.Ignore())
                .ForMember(dest => dest.SyncVersion, opt => opt.Ignore())
                .ForMember(dest => dest.ParentPropertyId, opt => opt.Ignore())
                .ForMember(dest => dest.Name, opt => opt.Ignore())
                .ForMember(dest => dest.Code, opt => opt.Ignore())
                .ForMember(dest => dest.Description, opt => opt.Ignore())

                // Korrekte Mappings definieren
                .ForMember(dest => dest.Transient, opt => opt.MapFrom(src => false))
                .ForMember(dest => dest.ProductCategoryId, opt => opt.MapFrom(src => src.ProductCategoryId))
                .ForMember(dest => dest.Price, opt => opt.MapFrom(src => src.Price));

            // Rückwärts von ProductCategoryPropertyDto nach ProductCategoryProperty
            this.CreateMap<ProductCategoryPropertyDto, ProductCategoryProperty>()
                .ForMember(dest => dest.GlobalPropertyId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.ProductCategoryId, opt => opt.MapFrom(src => src.ProductCategoryId))
                .ForMember(dest => dest.Price, opt => opt.MapFrom(src => src.Price));
        }
    }
}
