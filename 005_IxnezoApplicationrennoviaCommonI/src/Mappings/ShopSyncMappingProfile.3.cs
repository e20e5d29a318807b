using AutoMapper;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Entities;
using Ixnezo.Application.rennovia.Common.Data.Itfc.Dtos.Users;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Currencies;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Dictionaries;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Files;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Orders;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductCategories;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ProductPresets;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Products;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.ShopIntegrationLogs;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.TrafareList;
using Ixnezo.Application.rennovia.Common.Integration.Itfc.Dtos.Users;

namespace Ixnezo.Application.rennovia.Common.Integration.Mappings;

public partial class ShopSyncMappingProfile : Profile
{
}
