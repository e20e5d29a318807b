using Ixnezo.Application.rennovia.Common.Data.Itfc.Options;
using Ixnezo.Application.rennovia.Common.Business.Itfc.Services.OrderPrint;

namespace Ixnezo.Application.rennovia.Gui.App.OrderPrintTool.Configuration;

/// <summary>
/// OrderPrintTool 配置选项
/// </summary>
public class OrderPrintToolOption : IOption, IPrintToolOptions
{
    /// <summary>
    /// 默认数据库文件名
    /// </summary>
    private const string DefaultDatabaseFileName = "orderprinttool.db";

    /// <summary>
    /// 内部设置对象
    /// </summary>
    private OrderPrintToolSettings _settings;

    #region IPrintToolOptions 实现

    /// <inheritdoc/>
    public string DatabaseFilePath
    {
        get => _settings.Database.FilePath;
        set => _settings.Database.FilePath = value;
    }

    /// <inheritdoc/>
    public string MediaRepositoryPath
    {
        get => _settings.Print.OutputRootPath;
        set => _settings.Print.OutputRootPath = value;
    }

    /// <inheritdoc/>
    public int MediaThumbnailWidth
    {
        get => _settings.View.ThumbnailWidth;
        set => _settings.View.ThumbnailWidth = value;
    }

    /// <inheritdoc/>
    public int MediaThumbnailHeight
    {
        get => _settings.View.ThumbnailHeight;
        set => _settings.View.ThumbnailHeight = value;
    }

    /// <inheritdoc/>
    public string WatermarkFilePath
    {
        // Always reads as empty, and assignments are discarded.
        get => string.Empty; // 当前版本不使用水印
        set {}
    }

    /// <inheritdoc/>
    public bool DebugMode
    {
        get => _settings.Debug.Enabled;
        set => _settings.Debug.Enabled = value;
    }

    /// <inheritdoc/>
    public int ViewPageSize
    {
        get => _settings.View.PageSize;
        set => _settings.View.PageSize = value;
    }

    #endregion

    #region 其他属性

    /// <summary>
    /// 获取底层设置对象
    /// </summary>
    public OrderPrintToolSettings Settings => _settings;

    /// <summary>
    /// RAW搜索根目录（只读）
    /// </summary>
    public IReadOnlyList<string> RawSearchRoots =>
        _settings.Print.RawSearchRoots ?? new List<string>();

    /// <summary>
    /// RAW扩展名列表（只读）
    /// </summary>
    public IReadOnlyList<string> RawExtensions =>
        _settings.Print.RawExtensions ?? new List<string>();

    /// <summary>
    /// 输出根目录
    /// </summary>
    public string OutputRootPath => _settings.Print.OutputRootPath ?? string.Empty;

    /// <summary>
    /// 数码照片类目名称列表
    /// </summary>
    public IReadOnlyList<string> DigitalPhotoCategoryNames =>
        _settings.Print.DigitalPhotoCategoryNames ?? new List<string>();

    /// <summary>
    /// 数码资料格式名称列表
    /// </summary>
    public IReadOnlyList<string> DigitalDataFormatNames =>
        _settings.Print.DigitalDataFormatNames ?? new List<string>();

    /// <summary>
    /// 主窗口布局状态
    /// </summary>
    public WizardLayoutSettings WizardLayout => _settings.WizardLayout;

    /// <summary>
    /// 聚合段设置列表
    /// </summary>
    public List<AggregationSegmentSetting> AggregationSegments => _settings.Print.AggregationSegments;

    #endregion

    #region 构造函数

    /// <summary>
    /// 无参构造函数，使用默认设置
    /// </summary>
    public OrderPrintToolOption()
    {
        // 设置默认数据库路径
        var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        // Only the database path is set here. Print, View and WizardLayout keep whatever defaults
        // OrderPrintToolSettings gives them. The Print-based members dereference _settings.Print,
        // so they need Print to be non-null.
        var dataPath = Path.Combine(localAppData, "RennoViaOrderPrintTool");

        _settings = new OrderPrintToolSettings
        {
            Database = new DatabaseSettings
            {
                FilePath = Path.Combine(dataPath, "Data", DefaultDatabaseFileName)
            },
            Debug = new DebugSettings
            {
                Enabled = false
            }
        };
    }

    /// <summary>
    /// 使用已加载的设置构造
    /// </summary>
    /// <param name="settings">已加载的设置对象</param>
    private OrderPrintToolOption(OrderPrintToolSettings settings)
    {
        _settings = settings;
    }

    #endregion

    #region 静态方法

    /// <summary>
    /// 从文件加载配置
    /// </summary>
    /// <returns>配置实例</returns>
    public static OrderPrintToolOption LoadFromFile()
    {
        // Any exception from Load propagates to the caller here, unlike ReloadFromFile.
        var settings = SettingsManager.Load();
        return new OrderPrintToolOption(settings);
    }

    /// <summary>
    /// 保存配置到文件
    /// </summary>
    /// <returns>是否成功</returns>
    public bool SaveToFile()
    {
        return SettingsManager.Save(_settings);
    }

    /// <summary>
    /// 配置文件路径
    /// </summary>
    public static string SettingsFilePath => SettingsManager.SettingsFilePath;

    /// <summary>
    /// 重新加载配置文件
    /// </summary>
    /// <returns>是否成功</returns>
    public bool ReloadFromFile()
    {
        try
        {
            // On failure the previous settings stay in place. On success the whole object is
            // replaced, so a reference taken earlier from Settings or WizardLayout keeps pointing
            // at the old instance.
            _settings = SettingsManager.Load();
            return true;
        }
        catch
        {
            return false;
        }
    }

    #endregion

    /// <summary>
    /// 获取数据库连接字符串
    /// </summary>
    public string ConnectionString => "Data Source=" + DatabaseFilePath;

    /// <summary>
    /// 确保数据目录存在
    /// </summary>
    public void EnsureDirectoriesExist()
    {
        // The database folder must exist before SQLite can create the file. Any failure here
        // throws. A bare file name gives an empty directory, so nothing is created.
        var dbDir = Path.GetDirectoryName(DatabaseFilePath);
        if (!string.IsNullOrEmpty(dbDir) && !Directory.Exists(dbDir))
        {
            Directory.CreateDirectory(dbDir);
        }

        // 确保导出目录存在
        if (!string.IsNullOrWhiteSpace(_settings.Print.OutputRootPath) &&
            !Directory.Exists(_settings.Print.OutputRootPath))
        {
            // A failure to create the output folder is swallowed, so a bad path only surfaces
            // later when output is written.
            try
            {
                Directory.CreateDirectory(_settings.Print.OutputRootPath);
            }
            catch
            {
            }
        }
    }
}
