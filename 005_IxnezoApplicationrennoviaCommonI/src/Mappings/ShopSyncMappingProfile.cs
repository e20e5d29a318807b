using AutoMapper;

using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Enumerations;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MediaCategories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.GlobalProperties;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems;

namespace Ixnezo.Application.rennovia.Common.Integration.Mappings
{
    public partial class ShopSyncMappingProfile : Profile
    {
        public ShopSyncMappingProfile()
        {
            // ProductDto (data) <-> ProductSyncDto (integration)
            CreateMap<ProductDto, ProductSyncDto>()
                .ForMember(d => d.PmnfId, m => m.MapFrom(s => s.Id))
                .ForMember(d => d.Sku, m => m.MapFrom(s => s.SKU))
                .ForMember(d => d.WpId, m => m.Ignore())
                .ForMember(d => d.SyncSource, m => m.Ignore())
                .ForMember(d => d.Deleted, m => m.Ignore())
                .ForMember(d => d.ProductType, m => m.Ignore())
                .ForMember(d => d.ParentPmnfId, m => m.MapFrom(s => s.ParentProductId))
                .ForMember(d => d.ProductCategoryExtRef, m => m.Ignore())
                .ForMember(d => d.ThumbMediaExtRef, m => m.Ignore())
                .ForMember(d => d.RawMediaExtRef, m => m.Ignore())
                .ForMember(d => d.OriginPropertyExtRef, m => m.Ignore())
                .ForMember(d => d.Trashed, m => m.Ignore());

            // The sync DTO carries external references where the data DTO holds foreign keys.
            // ProductCategoryId, OriginPropertyId, ThumbMediaId and RawMediaId are therefore
            // ignored here and must be resolved from those references elsewhere. SyncStateId,
            // Created and Changed belong to the data side only, so an incoming product never
            // overwrites them.
            CreateMap<ProductSyncDto, ProductDto>()
                .ForMember(d => d.Id, m => m.MapFrom(s => s.PmnfId))
                .ForMember(d => d.SKU, m => m.MapFrom(s => s.Sku))
                .ForMember(d => d.SyncStateId, m => m.Ignore())
                .ForMember(d => d.Created, m => m.Ignore())
                .ForMember(d => d.Changed, m => m.Ignore())
                .ForMember(d => d.ParentProductId, m => m.MapFrom(s => s.ParentPmnfId))
                .ForMember(d => d.ProductCategoryId, m => m.Ignore())
                .ForMember(d => d.OriginPropertyId, m => m.Ignore())
                .ForMember(d => d.ThumbMediaId, m => m.Ignore())
                .ForMember(d => d.RawMediaId, m => m.Ignore())
                .ForMember(d => d.Transient, m => m.Ignore());

            // ProductCategoryDto (data) <-> ProductCategorySyncDto (integration)
            CreateMap<ProductCategoryDto, ProductCategorySyncDto>()
                .ForMember(d => d.PmnfId, m => m.MapFrom(s => s.Id))
                .ForMember(d => d.WpId, m => m.Ignore())
                .ForMember(d => d.SyncSource, m => m.Ignore())
                .ForMember(d => d.Deleted, m => m.Ignore())
                .ForMember(d => d.ParentPmnfId, m => m.Ignore())
                .ForMember(d => d.ParentWpId, m => m.Ignore())
                .ForMember(d => d.ParentExtRef, m => m.Ignore())
                .ForMember(d => d.SkuPrefix, m => m.MapFrom(s => s.SKUPrefix))
                .ForMember(d => d.SkuPostfix, m => m.MapFrom(s => s.SKUPostfix))
                .ForMember(d => d.ProtectionLevel, m => m.MapFrom(s => s.ProtectionLevel.ToString()))
                .ForMember(d => d.ProtectionMethods, m => m.MapFrom(s => s.ProtectionMethods.ToString()))
                .ForMember(d => d.VisualStyle, m => m.MapFrom(s => s.VisualStyle.ToString()))
                .ForMember(d => d.EndOfCampaign, m => m.MapFrom(s => s.EndOfCampaign.HasValue ? s.EndOfCampaign.Value.ToString("o") : null))
                .ForMember(d => d.ThumbMediaExtRef, m => m.Ignore());

            // Enum values travel as their member names, written with ToString in the forward map
            // and read back with ParseEnum. Renaming a member of ProtectionLevel,
            // ProtectionMethods or VisualStyle therefore changes the text sent to the shop, and
            // older stored text then no longer matches. A null EndOfCampaign is sent as null. Any
            // other value is sent in the round-trip "o" format, which keeps fractional seconds and
            // the offset or kind, and ParseDate must read that same format back. The parent of a
            // product category is ignored in both directions, unlike media categories and
            // properties. MandatoryProducts is never filled from the sync side.
            CreateMap<ProductCategorySyncDto, ProductCategoryDto>()
                .ForMember(d => d.Id, m => m.MapFrom(s => s.PmnfId))
                .ForMember(d => d.SKUPrefix, m => m.MapFrom(s => s.SkuPrefix))
                .ForMember(d => d.SKUPostfix, m => m.MapFrom(s => s.SkuPostfix))
                .ForMember(d => d.SyncStateId, m => m.Ignore())
                .ForMember(d => d.Created, m => m.Ignore())
                .ForMember(d => d.Changed, m => m.Ignore())
                .ForMember(d => d.ProtectionLevel, m => m.MapFrom(s => ParseEnum<ProtectionLevel>(s.ProtectionLevel)))
                .ForMember(d => d.ProtectionMethods, m => m.MapFrom(s => ParseEnum<ProtectionMethods>(s.ProtectionMethods)))
                .ForMember(d => d.VisualStyle, m => m.MapFrom(s => ParseEnum<VisualStyle>(s.VisualStyle)))
                .ForMember(d => d.EndOfCampaign, m => m.MapFrom(s => ParseDate(s.EndOfCampaign)))
                .ForMember(d => d.ThumbMediaId, m => m.Ignore())
                .ForMember(d => d.MandatoryProducts, m => m.Ignore())
                .ForMember(d => d.Transient, m => m.Ignore());

            // MediaDto (data) <-> MediaSyncDto (integration)
            CreateMap<MediaDto, MediaSyncDto>()
                .ForMember(d => d.PmnfId, m => m.MapFrom(s => s.Id))
                .ForMember(d => d.WpId, m => m.Ignore())
                .ForMember(d => d.SyncSource, m => m.Ignore())
                .ForMember(d => d.Deleted, m => m.Ignore())
                .ForMember(d => d.SourceMediaExtRef, m => m.Ignore())
                .ForMember(d => d.MediaCategoryExtRef, m => m.Ignore())
                .ForMember(d => d.Url, m => m.Ignore())
                .ForMember(d => d.Trashed, m => m.Ignore());

            // SourceMediaId and MediaCategoryId are foreign keys that the sync DTO only knows as
            // external references, so they are ignored here. Url is ignored in the forward map and
            // has no counterpart on the data DTO, so this profile never carries it either way.
            CreateMap<MediaSyncDto, MediaDto>()
                .ForMember(d => d.Id, m => m.MapFrom(s => s.PmnfId))
                .ForMember(d => d.SyncStateId, m => m.Ignore())
                .ForMember(d => d.Created, m => m.Ignore())
                .ForMember(d => d.Changed, m => m.Ignore())
                .ForMember(d => d.SourceMediaId, m => m.Ignore())
                .ForMember(d => d.MediaCategoryId, m => m.Ignore())
                .ForMember(d => d.Transient, m => m.Ignore());

            // MediaCategoryDto (data) <-> MediaCategorySyncDto (integration)
            CreateMap<MediaCategoryDto, MediaCategorySyncDto>()
                .ForMember(d => d.PmnfId, m => m.MapFrom(s => s.Id))
                .ForMember(d => d.WpId, m => m.Ignore())
                .ForMember(d => d.SyncSource, m => m.Ignore())
                .ForMember(d => d.Deleted, m => m.Ignore())
                .ForMember(d => d.ParentPmnfId, m => m.MapFrom(s => s.ParentMediaCategoryId))
                .ForMember(d => d.ParentExtRef, m => m.Ignore());

            // The parent link maps straight between ParentPmnfId and ParentMediaCategoryId in both
            // directions. A null parent stays null, marking a top-level category. ParentExtRef is
            // not filled by the forward map.
            CreateMap<MediaCategorySyncDto, MediaCategoryDto>()
                .ForMember(d => d.Id, m => m.MapFrom(s => s.PmnfId))
                .ForMember(d => d.SyncStateId, m => m.Ignore())
                .ForMember(d => d.Created, m => m.Ignore())
                .ForMember(d => d.Changed, m => m.Ignore())
                .ForMember(d => d.ParentMediaCategoryId, m => m.MapFrom(s => s.ParentPmnfId))
                .ForMember(d => d.Transient, m => m.Ignore());

            // PropertyDto (data) <-> GlobalPropertySyncDto (integration)
            CreateMap<PropertyDto, GlobalPropertySyncDto>()
                .ForMember(d => d.PmnfId, m => m.MapFrom(s => s.Id))
                .ForMember(d => d.WpId, m => m.Ignore())
                .ForMember(d => d.SyncSource, m => m.Ignore())
                .ForMember(d => d.Deleted, m => m.Ignore())
                .ForMember(d => d.Kind, m => m.MapFrom(s => s.ParentPropertyId.HasValue ? "term" : "attribute"))
                .ForMember(d => d.ParentPmnfId, m => m.MapFrom(s => s.ParentPropertyId))
                .ForMember(d => d.AttributeSlug, m => m.Ignore());

            // Kind is derived only in the forward map: a property with a ParentPropertyId is sent
            // as "term", and one without is sent as "attribute". This map does not read Kind back.
            // The parent id alone decides which of the two a property is, so a sync record marked
            // "term" with no ParentPmnfId arrives as a top-level property. AttributeSlug is never
            // set from the data side.
            CreateMap<GlobalPropertySyncDto, PropertyDto>()
                .ForMember(d => d.Id, m => m.MapFrom(s => s.PmnfId))
                .ForMember(d => d.SyncStateId, m => m.Ignore())
                .ForMember(d => d.Created, m => m.Ignore())
                .ForMember(d => d.Changed, m => m.Ignore())
                .ForMember(d => d.ParentPropertyId, m => m.MapFrom(s => s.ParentPmnfId))
                .ForMember(d => d.Transient, m => m.Ignore());

            // OrderSyncDto (integration) -> OrderDto (data)
            CreateMap<OrderSyncDto, OrderDto>()
                .ForMember(d => d.Id, m => m.MapFrom(s => s.PmnfId))
                .ForMember(d => d.SyncStateId, m => m.Ignore())
                .ForMember(d => d.Created, m => m.Ignore())
                .ForMember(d => d.Changed, m => m.Ignore())
                .ForMember(d => d.ParentPropertyId, m => m.Ignore())
                .ForMember(d => d.OrderNumber, m => m.MapFrom(s => s.OrderNumber ?? string.Empty))
                .ForMember(d => d.Status, m => m.MapFrom(s => OrderStatusMapper.FromWire(s.Status)))
                .ForMember(d => d.PriceVAT, m => m.MapFrom(s => s.PriceVat))
                .ForMember(d => d.VATValue, m => m.MapFrom(s => s.VatValue))
                .ForMember(d => d.DateInPrint, m => m.MapFrom(s => Dt(s.DateInPrint)))
                .ForMember(d => d.DateDelivery, m => m.MapFrom(s => Dt(s.DateDelivery)))
                .ForMember(d => d.DateOfPay, m => m.MapFrom(s => Dt(s.DateOfPay)))
                .ForMember(d => d.InvoiceFName, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.FName))
                .ForMember(d => d.InvoiceLName, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.LName))
                .ForMember(d => d.InvoiceCompany, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.Company))
                .ForMember(d => d.InvoiceStreetMain, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.StreetMain))
                .ForMember(d => d.InvoiceStreetSecond, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.StreetSecond))
                .ForMember(d => d.InvoiceCity, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.City))
                .ForMember(d => d.InvoiceZIP, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.Zip))
                .ForMember(d => d.InvoiceRegion, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.Region))
                .ForMember(d => d.InvoiceState, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.State))
                .ForMember(d => d.InvoiceEmail, m => m.MapFrom(s => s.Invoice == null ? string.Empty : s.Invoice.Email ?? string.Empty))
                .ForMember(d => d.InvoicePhone, m => m.MapFrom(s => s.Invoice == null ? null : s.Invoice.Phone))
                .ForMember(d => d.InvoicePayType, m => m.MapFrom(s => s.InvoicePayType ?? string.Empty))
                .ForMember(d => d.InvoiceIDTransaction, m => m.MapFrom(s => s.InvoiceIdTransaction ?? string.Empty))
                .ForMember(d => d.DeliveryFName, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.FName))
                .ForMember(d => d.DeliveryLName, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.LName))
                .ForMember(d => d.DeliveryCompany, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.Company))
                .ForMember(d => d.DeliveryStreetMain, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.StreetMain))
                .ForMember(d => d.DeliveryStreetSecond, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.StreetSecond))
                .ForMember(d => d.DeliveryCity, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.City))
                .ForMember(d => d.DeliveryZIP, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.Zip))
                .ForMember(d => d.DeliveryRegion, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.Region))
                .ForMember(d => d.DeliveryState, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.State))
                .ForMember(d => d.DeliveryPhone, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.Phone))
                .ForMember(d => d.DeliveryNote, m => m.MapFrom(s => s.Delivery == null ? null : s.Delivery.Note))
                .ForMember(d => d.Transient, m => m.Ignore());

            // OrderItemSyncDto (integration) -> OrderItemDto (data)
            CreateMap<OrderItemSyncDto, OrderItemDto>()
                .ForMember(d => d.Id, m => m.MapFrom(s => s.PmnfId))
                .ForMember(d => d.SyncStateId, m => m.Ignore())
                .ForMember(d => d.Created, m => m.Ignore())
                .ForMember(d => d.Changed, m => m.Ignore())
                .ForMember(d => d.OrderId, m => m.Ignore())
                .ForMember(d => d.ProductId, m => m.Ignore())
                .ForMember(d => d.ProductCategoryId, m => m.Ignore())
                .ForMember(d => d.OriginPropertyId, m => m.Ignore())
                .ForMember(d => d.ThumbMediaId, m => m.Ignore())
                .ForMember(d => d.RawMediaId, m => m.Ignore())
                .ForMember(d => d.SKU, m => m.MapFrom(s => s.Sku ?? string.Empty))
                .ForMember(d => d.Name, m => m.MapFrom(s => s.Name ?? string.Empty))
                .ForMember(d => d.Code, m => m.MapFrom(s => s.Code ?? string.Empty))
                .ForMember(d => d.PrintStatus, m => m.MapFrom(s => PrintStatusMapper.FromWire(s.PrintStatus)))
                .ForMember(d => d.Format, m => m.MapFrom(s => s.Format))
                .ForMember(d => d.Transient, m => m.Ignore());
        }

        /// <summary>Enum member by name, case-insensitive; empty or unknown text gives the default member.</summary>
        private static T ParseEnum<T>(string? value) where T : struct, Enum
            => Enum.TryParse<T>(value, ignoreCase: true, out var parsed) ? parsed : default;

        /// <summary>Reads the round-trip "o" text the forward map writes; empty or unparseable text gives null.</summary>
        private static DateTime? ParseDate(string? value)
            => DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.RoundtripKind, out var parsed) ? parsed : null;

        /// <summary>A missing wire date becomes DateTime.MinValue on the non-nullable data field.</summary>
        private static DateTime Dt(DateTime? value) => value ?? default;
    }
}
