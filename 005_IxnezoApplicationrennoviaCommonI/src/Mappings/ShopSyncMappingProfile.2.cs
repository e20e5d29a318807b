/*
 * Registers AutoMapper conversions in both directions between local DTOs and the sync DTOs of the
 * integration layer, covering products, product categories, media, media categories, properties,
 * orders and order items. Each entity gets a pair of maps, one each way, and the second map
 * reverses the renames of the first, so a record converted out and back keeps its values. The work
 * is done by the Profile constructor, whose maps take effect only once AutoMapper loads the
 * profile into a configuration. The class holds no fields and no state that changes after
 * construction.
 */
using AutoMapper;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.GlobalProperties;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;

namespace Ixnezo.Application.rennovia.Common.Integration.Mappings
{
    /// <summary>
    /// Fourteen maps live in this profile, as seven mirrored pairs. Most paired members share a
    /// name and are copied as they are. The few that differ are renamed: local Id maps to a sync
    /// member ending in an underscore, such as ProductId_, OrderId_ or MediaCategoryId_. Local
    /// IdentifierKey maps to a token member: ProductToken for products and order items,
    /// AccountToken for orders. Category and order keys follow the same pattern. Destination
    /// members that are not listed here are left to AutoMapper's own naming conventions.
    /// </summary>
    public class ShopSyncMappingProfile : Profile
    {
        /// <summary>
        /// Each CreateMap call spells out every member with ForMember, including members whose
        /// names already match. If a member is added to one DTO, its line has to be added to both
        /// maps of the pair, or the round trip stops being symmetric. The product map toward the
        /// sync DTO fills both ProductToken and IdentifierKey from the same source IdentifierKey,
        /// while the reverse map reads only ProductToken. For example, a ProductDto with Id 7 and
        /// IdentifierKey k becomes ProductId_ 7, ProductToken k and IdentifierKey k. Mapping back
        /// yields Id 7 and IdentifierKey k again.
        /// </summary>
        public ShopSyncMappingProfile()
        {
            // UI -> Shop: ProductDto -> ProductSyncDto
            CreateMap<ProductDto, Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products.ProductSyncDto>()
                .ForMember(dest => dest.ProductId_, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.ProductToken, opt => opt.MapFrom(src => src.IdentifierKey))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.CategoryToken, opt => opt.MapFrom(src => src.CategoryIdentifierKey))
                .ForMember(dest => dest.CategoryId_, opt => opt.MapFrom(src => src.CategoryId))
                .ForMember(dest => dest.CategoryName, opt => opt.MapFrom(src => src.CategoryName))
                .ForMember(dest => dest.CategoryAdditionalInformation, opt => opt.MapFrom(src => src.CategoryAdditionalInformation))
                .ForMember(dest => dest.CategoryProtectionLevel, opt => opt.MapFrom(src => src.CategoryProtectionLevel))
                .ForMember(dest => dest.CategoryProtection, opt => opt.MapFrom(src => src.CategoryProtection))
                .ForMember(dest => dest.CategoryVisualStyle, opt => opt.MapFrom(src => src.CategoryVisualStyle))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.IdentifierKey, opt => opt.MapFrom(src => src.IdentifierKey))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // Shop -> UI: ProductSyncDto -> ProductDto
            CreateMap<Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products.ProductSyncDto, ProductDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.ProductId_))
                .ForMember(dest => dest.IdentifierKey, opt => opt.MapFrom(src => src.ProductToken))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.CategoryIdentifierKey, opt => opt.MapFrom(src => src.CategoryToken))
                .ForMember(dest => dest.CategoryId, opt => opt.MapFrom(src => src.CategoryId_))
                .ForMember(dest => dest.CategoryName, opt => opt.MapFrom(src => src.CategoryName))
                .ForMember(dest => dest.CategoryAdditionalInformation, opt => opt.MapFrom(src => src.CategoryAdditionalInformation))
                .ForMember(dest => dest.CategoryProtectionLevel, opt => opt.MapFrom(src => src.CategoryProtectionLevel))
                .ForMember(dest => dest.CategoryProtection, opt => opt.MapFrom(src => src.CategoryProtection))
                .ForMember(dest => dest.CategoryVisualStyle, opt => opt.MapFrom(src => src.CategoryVisualStyle))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // UI -> Shop: ProductCategoryDto -> ProductCategorySyncDto
            CreateMap<ProductCategoryDto, Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories.ProductCategorySyncDto>()
                .ForMember(dest => dest.Id_, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.IdentifierKey, opt => opt.MapFrom(src => src.IdentifierKey))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.AdditionalInformation, opt => opt.MapFrom(src => src.AdditionalInformation))
                .ForMember(dest => dest.ProtectionLevel, opt => opt.MapFrom(src => src.ProtectionLevel))
                .ForMember(dest => dest.Protection, opt => opt.MapFrom(src => src.Protection))
                .ForMember(dest => dest.VisualStyle, opt => opt.MapFrom(src => src.VisualStyle))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType))
                .ForMember(dest => dest.MandatoryProducts, opt => opt.MapFrom(src => src.MandatoryProducts))
                .ForMember(dest => dest.SelectionTimeExpiration, opt => opt.MapFrom(src => src.SelectionTimeExpiration));

            // Shop -> UI: ProductCategorySyncDto -> ProductCategoryDto
            CreateMap<Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories.ProductCategorySyncDto, ProductCategoryDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id_))
                .ForMember(dest => dest.IdentifierKey, opt => opt.MapFrom(src => src.IdentifierKey))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.AdditionalInformation, opt => opt.MapFrom(src => src.AdditionalInformation))
                .ForMember(dest => dest.ProtectionLevel, opt => opt.MapFrom(src => src.ProtectionLevel))
                .ForMember(dest => dest.Protection, opt => opt.MapFrom(src => src.Protection))
                .ForMember(dest => dest.VisualStyle, opt => opt.MapFrom(src => src.VisualStyle))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType))
                .ForMember(dest => dest.MandatoryProducts, opt => opt.MapFrom(src => src.MandatoryProducts))
                .ForMember(dest => dest.SelectionTimeExpiration, opt => opt.MapFrom(src => src.SelectionTimeExpiration));

            // UI -> Shop: MediaDto -> MediaSyncDto
            CreateMap<MediaDto, Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media.MediaSyncDto>()
                .ForMember(dest => dest.MediaId_, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.MediaCategory_, opt => opt.MapFrom(src => src.MediaCategoryId))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.OriginalFilename, opt => opt.MapFrom(src => src.OriginalFilename))
                .ForMember(dest => dest.MimeType, opt => opt.MapFrom(src => src.MimeType))
                .ForMember(dest => dest.Size, opt => opt.MapFrom(src => src.Size))
                .ForMember(dest => dest.StoragePath, opt => opt.MapFrom(src => src.StoragePath))
                .ForMember(dest => dest.PublicUrl, opt => opt.MapFrom(src => src.PublicUrl))
                .ForMember(dest => dest.IsPublic, opt => opt.MapFrom(src => src.IsPublic))
                .ForMember(dest => dest.MediaType, opt => opt.MapFrom(src => src.MediaType))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // Shop -> UI: MediaSyncDto -> MediaDto
            CreateMap<Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Media.MediaSyncDto, MediaDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.MediaId_))
                .ForMember(dest => dest.MediaCategoryId, opt => opt.MapFrom(src => src.MediaCategory_))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.OriginalFilename, opt => opt.MapFrom(src => src.OriginalFilename))
                .ForMember(dest => dest.MimeType, opt => opt.MapFrom(src => src.MimeType))
                .ForMember(dest => dest.Size, opt => opt.MapFrom(src => src.Size))
                .ForMember(dest => dest.StoragePath, opt => opt.MapFrom(src => src.StoragePath))
                .ForMember(dest => dest.PublicUrl, opt => opt.MapFrom(src => src.PublicUrl))
                .ForMember(dest => dest.IsPublic, opt => opt.MapFrom(src => src.IsPublic))
                .ForMember(dest => dest.MediaType, opt => opt.MapFrom(src => src.MediaType))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // UI -> Shop: MediaCategoryDto -> MediaCategorySyncDto
            CreateMap<MediaCategoryDto, Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MediaCategories.MediaCategorySyncDto>()
                .ForMember(dest => dest.MediaCategoryId_, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // Shop -> UI: MediaCategorySyncDto -> MediaCategoryDto
            CreateMap<Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.MediaCategories.MediaCategorySyncDto, MediaCategoryDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.MediaCategoryId_))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // UI -> Shop: PropertyDto -> GlobalPropertySyncDto
            CreateMap<PropertyDto, GlobalPropertySyncDto>()
                .ForMember(dest => dest.PropertyId_, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.ProtectedBy, opt => opt.MapFrom(src => src.ProtectedBy))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.MediaId_, opt => opt.MapFrom(src => src.MediaId))
                .ForMember(dest => dest.MediaUrl, opt => opt.MapFrom(src => src.MediaUrl))
                .ForMember(dest => dest.Visible, opt => opt.MapFrom(src => src.Visible))
                .ForMember(dest => dest.Iso4217Currency_, opt => opt.MapFrom(src => src.Iso4217Currency_))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // Shop -> UI: GlobalPropertySyncDto -> PropertyDto
            CreateMap<GlobalPropertySyncDto, PropertyDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.PropertyId_))
                .ForMember(dest => dest.ProtectedBy, opt => opt.MapFrom(src => src.ProtectedBy))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.MediaId, opt => opt.MapFrom(src => src.MediaId_))
                .ForMember(dest => dest.MediaUrl, opt => opt.MapFrom(src => src.MediaUrl))
                .ForMember(dest => dest.Visible, opt => opt.MapFrom(src => src.Visible))
                .ForMember(dest => dest.Iso4217Currency_, opt => opt.MapFrom(src => src.Iso4217Currency_))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // UI -> Shop: OrderDto -> OrderSyncDto
            CreateMap<OrderDto, Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders.OrderSyncDto>()
                .ForMember(dest => dest.OrderId_, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.AccountToken, opt => opt.MapFrom(src => src.IdentifierKey))
                .ForMember(dest => dest.AccountName, opt => opt.MapFrom(src => src.AccountName))
                .ForMember(dest => dest.OrderStatus, opt => opt.MapFrom(src => src.OrderStatus))
                .ForMember(dest => dest.TotalTax, opt => opt.MapFrom(src => src.TotalTax))
                .ForMember(dest => dest.TotalCost, opt => opt.MapFrom(src => src.TotalCost))
                .ForMember(dest => dest.RequestForProductionTime, opt => opt.MapFrom(src => src.RequestForProductionTime))
                .ForMember(dest => dest.PaidTime, opt => opt.MapFrom(src => src.PaidTime))
                .ForMember(dest => dest.AccountVatNumber, opt => opt.MapFrom(src => src.AccountVatNumber))
                .ForMember(dest => dest.AccountAddressLine1, opt => opt.MapFrom(src => src.AccountAddressLine1))
                .ForMember(dest => dest.AccountAddressLine2, opt => opt.MapFrom(src => src.AccountAddressLine2))
                .ForMember(dest => dest.AccountAddressLine3, opt => opt.MapFrom(src => src.AccountAddressLine3))
                .ForMember(dest => dest.AccountCity, opt => opt.MapFrom(src => src.AccountCity))
                .ForMember(dest => dest.AccountState, opt => opt.MapFrom(src => src.AccountState))
                .ForMember(dest => dest.AccountPostalCode, opt => opt.MapFrom(src => src.AccountPostalCode))
                .ForMember(dest => dest.AccountCountry, opt => opt.MapFrom(src => src.AccountCountry))
                .ForMember(dest => dest.ShippingContactFirstName, opt => opt.MapFrom(src => src.ShippingContactFirstName))
                .ForMember(dest => dest.ShippingContactLastName, opt => opt.MapFrom(src => src.ShippingContactLastName))
                .ForMember(dest => dest.ShippingContactPhoneNumber, opt => opt.MapFrom(src => src.ShippingContactPhoneNumber))
                .ForMember(dest => dest.ShippingContactEmailAddress, opt => opt.MapFrom(src => src.ShippingContactEmailAddress))
                .ForMember(dest => dest.ShippingAddressLine1, opt => opt.MapFrom(src => src.ShippingAddressLine1))
                .ForMember(dest => dest.ShippingAddressLine2, opt => opt.MapFrom(src => src.ShippingAddressLine2))
                .ForMember(dest => dest.ShippingAddressLine3, opt => opt.MapFrom(src => src.ShippingAddressLine3))
                .ForMember(dest => dest.ShippingAddressCity, opt => opt.MapFrom(src => src.ShippingAddressCity))
                .ForMember(dest => dest.ShippingAddressState, opt => opt.MapFrom(src => src.ShippingAddressState))
                .ForMember(dest => dest.ShippingAddressPostalCode, opt => opt.MapFrom(src => src.ShippingAddressPostalCode))
                .ForMember(dest => dest.ShippingAddressCountry, opt => opt.MapFrom(src => src.ShippingAddressCountry))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // Shop -> UI: OrderSyncDto -> OrderDto
            CreateMap<Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders.OrderSyncDto, OrderDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.OrderId_))
                .ForMember(dest => dest.IdentifierKey, opt => opt.MapFrom(src => src.AccountToken))
                .ForMember(dest => dest.AccountName, opt => opt.MapFrom(src => src.AccountName))
                .ForMember(dest => dest.OrderStatus, opt => opt.MapFrom(src => src.OrderStatus))
                .ForMember(dest => dest.TotalTax, opt => opt.MapFrom(src => src.TotalTax))
                .ForMember(dest => dest.TotalCost, opt => opt.MapFrom(src => src.TotalCost))
                .ForMember(dest => dest.RequestForProductionTime, opt => opt.MapFrom(src => src.RequestForProductionTime))
                .ForMember(dest => dest.PaidTime, opt => opt.MapFrom(src => src.PaidTime))
                .ForMember(dest => dest.AccountVatNumber, opt => opt.MapFrom(src => src.AccountVatNumber))
                .ForMember(dest => dest.AccountAddressLine1, opt => opt.MapFrom(src => src.AccountAddressLine1))
                .ForMember(dest => dest.AccountAddressLine2, opt => opt.MapFrom(src => src.AccountAddressLine2))
                .ForMember(dest => dest.AccountAddressLine3, opt => opt.MapFrom(src => src.AccountAddressLine3))
                .ForMember(dest => dest.AccountCity, opt => opt.MapFrom(src => src.AccountCity))
                .ForMember(dest => dest.AccountState, opt => opt.MapFrom(src => src.AccountState))
                .ForMember(dest => dest.AccountPostalCode, opt => opt.MapFrom(src => src.AccountPostalCode))
                .ForMember(dest => dest.AccountCountry, opt => opt.MapFrom(src => src.AccountCountry))
                .ForMember(dest => dest.ShippingContactFirstName, opt => opt.MapFrom(src => src.ShippingContactFirstName))
                .ForMember(dest => dest.ShippingContactLastName, opt => opt.MapFrom(src => src.ShippingContactLastName))
                .ForMember(dest => dest.ShippingContactPhoneNumber, opt => opt.MapFrom(src => src.ShippingContactPhoneNumber))
                .ForMember(dest => dest.ShippingContactEmailAddress, opt => opt.MapFrom(src => src.ShippingContactEmailAddress))
                .ForMember(dest => dest.ShippingAddressLine1, opt => opt.MapFrom(src => src.ShippingAddressLine1))
                .ForMember(dest => dest.ShippingAddressLine2, opt => opt.MapFrom(src => src.ShippingAddressLine2))
                .ForMember(dest => dest.ShippingAddressLine3, opt => opt.MapFrom(src => src.ShippingAddressLine3))
                .ForMember(dest => dest.ShippingAddressCity, opt => opt.MapFrom(src => src.ShippingAddressCity))
                .ForMember(dest => dest.ShippingAddressState, opt => opt.MapFrom(src => src.ShippingAddressState))
                .ForMember(dest => dest.ShippingAddressPostalCode, opt => opt.MapFrom(src => src.ShippingAddressPostalCode))
                .ForMember(dest => dest.ShippingAddressCountry, opt => opt.MapFrom(src => src.ShippingAddressCountry))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // UI -> Shop: OrderItemDto -> OrderItemSyncDto
            CreateMap<OrderItemDto, Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems.OrderItemSyncDto>()
                .ForMember(dest => dest.OrderItemId_, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.ProductToken, opt => opt.MapFrom(src => src.IdentifierKey))
                .ForMember(dest => dest.ProductName, opt => opt.MapFrom(src => src.ProductName))
                .ForMember(dest => dest.Quantity, opt => opt.MapFrom(src => src.Quantity))
                .ForMember(dest => dest.Adjustment, opt => opt.MapFrom(src => src.Adjustment))
                .ForMember(dest => dest.Reason, opt => opt.MapFrom(src => src.Reason))
                .ForMember(dest => dest.Amount, opt => opt.MapFrom(src => src.Amount))
                .ForMember(dest => dest.PrintStatus, opt => opt.MapFrom(src => src.PrintStatus))
                .ForMember(dest => dest.PrintStatusMessage, opt => opt.MapFrom(src => src.PrintStatusMessage))
                .ForMember(dest => dest.ManualPriceEntry, opt => opt.MapFrom(src => src.ManualPriceEntry))
                .ForMember(dest => dest.OrderToken, opt => opt.MapFrom(src => src.OrderIdentifierKey))
                .ForMember(dest => dest.OrderId_, opt => opt.MapFrom(src => src.OrderId))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));

            // Shop -> UI: OrderItemSyncDto -> OrderItemDto
            CreateMap<Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.OrderItems.OrderItemSyncDto, OrderItemDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.OrderItemId_))
                .ForMember(dest => dest.IdentifierKey, opt => opt.MapFrom(src => src.ProductToken))
                .ForMember(dest => dest.ProductName, opt => opt.MapFrom(src => src.ProductName))
                .ForMember(dest => dest.Quantity, opt => opt.MapFrom(src => src.Quantity))
                .ForMember(dest => dest.Adjustment, opt => opt.MapFrom(src => src.Adjustment))
                .ForMember(dest => dest.Reason, opt => opt.MapFrom(src => src.Reason))
                .ForMember(dest => dest.Amount, opt => opt.MapFrom(src => src.Amount))
                .ForMember(dest => dest.PrintStatus, opt => opt.MapFrom(src => src.PrintStatus))
                .ForMember(dest => dest.PrintStatusMessage, opt => opt.MapFrom(src => src.PrintStatusMessage))
                .ForMember(dest => dest.ManualPriceEntry, opt => opt.MapFrom(src => src.ManualPriceEntry))
                .ForMember(dest => dest.OrderIdentifierKey, opt => opt.MapFrom(src => src.OrderToken))
                .ForMember(dest => dest.OrderId, opt => opt.MapFrom(src => src.OrderId_))
                .ForMember(dest => dest.Evident, opt => opt.MapFrom(src => src.Evident))
                .ForMember(dest => dest.EvidentTime, opt => opt.MapFrom(src => src.EvidentTime))
                .ForMember(dest => dest.RecordType, opt => opt.MapFrom(src => src.RecordType));
        }
    }
}
