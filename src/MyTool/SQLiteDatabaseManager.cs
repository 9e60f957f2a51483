/*
 * Keeps one SQLite connection to a database file and uses it to store projects, their profiles,
 * and the soil, slope, support, reinforcement, wall-parameter and component records attached to
 * them. The constructor creates the folder and file when they are absent, opens the connection and
 * runs CreateTables. CreateTables creates any missing tables and indexes, then upgrades older
 * tables, either by adding columns or by copying out and rebuilding SoilLayer and SlopeInfo. Most
 * public methods go through ExecuteQuery or ExecuteNonQuery, which reopen the shared connection
 * when it is not open. Multi-step writes begin a transaction on that same connection and pass
 * inTransaction as true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace MyTool
{
    /// <summary>
    /// Holds a single SQLiteConnection for its whole life, so every method on one instance runs on
    /// that connection and inside whatever transaction is open on it. Methods that take lists or
    /// dictionaries issue one statement per item. They do so either inside one transaction or with
    /// each item's failure swallowed, so callers that need to know what was written should read the
    /// returned count or id list.
    /// </summary>
    public class SQLiteDatabaseManager : IDisposable
    {
        /// <summary>
        /// Opened once by InitializeDatabase and reused by every command. ExecuteQuery and the
        /// inTransaction-false path of ExecuteNonQuery reopen it on demand, while DeleteProfile and
        /// DeleteProfiles throw instead when it is not open. SQLite transactions belong to the
        /// connection, so any statement run on this field while a transaction is active becomes
        /// part of that transaction.
        /// </summary>
        private SQLiteConnection connection;
        /// <summary>
        /// Path given to the constructor. It feeds ConnectionString and is used to create the
        /// parent folder and an empty file before the first open.
        /// </summary>
        private string databasePath;
        /// <summary>
        /// Set by the first run of Dispose(bool), so later Dispose calls and the finalizer skip the
        /// connection teardown.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// 检查并更新剖面表结构
        /// </summary>
        private void CheckAndUpdateProfileTableStructure()
        {
            // Brings ProfileInfo up to the column set that the profile queries read. Each missing
            // column is added with a DEFAULT, which SQLite fills into every existing row. The
            // method runs twice at startup: once from CreateTables before the CREATE statements,
            // and once afterwards from CheckAndUpdateTableStructure. On a new file the first run
            // finds no table, so every flag stays false, the first ALTER fails, the transaction
            // rolls back and the error is swallowed. The second run then adds the 26 columns that
            // the CREATE statement does not declare.
            try
            {
                // 检查表是否存在必要的列（添加缺失的列）
                string checkColumns = "PRAGMA table_info(ProfileInfo)";
                DataTable columns = ExecuteQuery(checkColumns);
                
                bool hasFoundationDepth = false;
                bool hasGroundElevation = false;
                bool hasFilePath = false;
                bool hasPileTopElevation = false;
                bool hasPileLength = false;
                bool hasPileDiameter = false;
                bool hasPileSpacing = false;
                bool hasBlockName = false;
                bool hasBlockCenterText = false;
                bool hasJBPileLength = false;
                bool hasJBPileDiameter = false;
                bool hasJBPileSpacing = false;
                bool hasRowofPile = false;
                bool hasWeakHardeningDepth = false;
                bool hasJBBlockName = false;
                bool hasJBBlockCenterText = false;
                bool hasPileSpacingValue = false;
                bool hasJbzKind = false;
                bool hasPileHeight = false;
                bool hasPileType = false;
                bool hasDrawPileGroup = false;
                bool hasHTypeText = false;
                bool hasUType1Text = false;
                bool hasUType2Text = false;
                bool hasUTypePileLength = false;
                bool hasHBlockName = false;
                bool hasU1BlockName = false;
                bool hasU2BlockName = false;
                
                foreach (DataRow row in columns.Rows)
                {
                    string columnName = row["name"].ToString();
                    if (columnName == "FoundationDepth") hasFoundationDepth = true;
                    if (columnName == "GroundElevation") hasGroundElevation = true;
                    if (columnName == "FilePath") hasFilePath = true;
                    if (columnName == "PileTopElevation") hasPileTopElevation = true;
                    if (columnName == "PileLength") hasPileLength = true;
                    if (columnName == "PileDiameter") hasPileDiameter = true;
                    if (columnName == "PileSpacing") hasPileSpacing = true;
                    if (columnName == "BlockName") hasBlockName = true;
                    if (columnName == "BlockCenterText") hasBlockCenterText = true;
                    if (columnName == "JBPileLength") hasJBPileLength = true;
                    if (columnName == "JBPileDiameter") hasJBPileDiameter = true;
                    if (columnName == "JBPileSpacing") hasJBPileSpacing = true;
                    if (columnName == "RowofPile") hasRowofPile = true;
                    if (columnName == "WeakHardeningDepth") hasWeakHardeningDepth = true;
                    if (columnName == "JBBlockName") hasJBBlockName = true;
                    if (columnName == "JBBlockCenterText") hasJBBlockCenterText = true;
                    if (columnName == "PileSpacingValue") hasPileSpacingValue = true;
                    if (columnName == "JbzKind") hasJbzKind = true;
                    if (columnName == "PileHeight") hasPileHeight = true;
                    if (columnName == "PileType") hasPileType = true;
                    if (columnName == "DrawPileGroup") hasDrawPileGroup = true;
                    if (columnName == "HTypeText") hasHTypeText = true;
                    if (columnName == "UType1Text") hasUType1Text = true;
                    if (columnName == "UType2Text") hasUType2Text = true;
                    if (columnName == "UTypePileLength") hasUTypePileLength = true;
                    if (columnName == "HBlockName") hasHBlockName = true;
                    if (columnName == "U1BlockName") hasU1BlockName = true;
                    if (columnName == "U2BlockName") hasU2BlockName = true;
                }
                
                // 如果结构不完整，更新表结构
                if (!hasFoundationDepth || !hasGroundElevation || !hasFilePath || 
                    !hasPileTopElevation || !hasPileLength || !hasPileDiameter || 
                    !hasPileSpacing || !hasBlockName || !hasBlockCenterText ||
                    !hasJBPileLength || !hasJBPileDiameter || !hasJBPileSpacing || !hasRowofPile || 
                    !hasWeakHardeningDepth || !hasJBBlockName || !hasJBBlockCenterText ||
                    !hasPileSpacingValue || !hasJbzKind ||
                    !hasPileHeight || !hasPileType || !hasDrawPileGroup ||
                    !hasHTypeText || !hasUType1Text || !hasUType2Text || !hasUTypePileLength ||
                    !hasHBlockName || !hasU1BlockName || !hasU2BlockName)
                {
                    // 使用事务确保结构更新的原子性
                    using (SQLiteTransaction transaction = this.connection.BeginTransaction())
                    {
                        // Every ALTER runs on the shared connection while this transaction is
                        // open, using the inTransaction overload so the reopen check is skipped.
                        // SQLite treats ALTER TABLE as transactional, so one failing ALTER undoes
                        // every column added in this pass. The table is left either fully upgraded
                        // or as it was.
                        try
                        {
                            // 添加缺失的列
                            if (!hasFoundationDepth)
                            {
                                // Numeric columns default to 0.0, so existing profiles read a
                                // number rather than NULL. For example, a row that predates
                                // FoundationDepth reads FoundationDepth = 0.0 once this ALTER
                                // runs, and so do rows created later by InsertProfile overloads
                                // that pass no value.
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN FoundationDepth REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasGroundElevation)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN GroundElevation REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasFilePath)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN FilePath TEXT DEFAULT ''";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasPileTopElevation)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN PileTopElevation REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasPileLength)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN PileLength REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasPileDiameter)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN PileDiameter REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasPileSpacing)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN PileSpacing REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasBlockName)
                            {
                                // The block-name columns default to fixed codes. Older profiles
                                // and new profiles from InsertProfile get BlockName 'Gzz01' here
                                // and, further down, JBBlockName 'Jbz01', HBlockName 'H01',
                                // U1BlockName 'U01' and U2BlockName 'U02'.
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN BlockName TEXT DEFAULT 'Gzz01'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasBlockCenterText)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN BlockCenterText TEXT DEFAULT 'A'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasJBPileLength)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN JBPileLength REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasJBPileDiameter)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN JBPileDiameter REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasJBPileSpacing)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN JBPileSpacing REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasRowofPile)
                            {
                                // RowofPile and DrawPileGroup are the only INTEGER columns added
                                // here, both defaulting to 0. Every other numeric column this
                                // method adds is REAL.
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN RowofPile INTEGER DEFAULT 0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasWeakHardeningDepth)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN WeakHardeningDepth REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasJBBlockName)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN JBBlockName TEXT DEFAULT 'Jbz01'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasJBBlockCenterText)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN JBBlockCenterText TEXT DEFAULT '1'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasPileSpacingValue)
                            {
                                // PileSpacingValue is the only added numeric column whose default
                                // is not zero: rows that never set it read 1000.0.
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN PileSpacingValue REAL DEFAULT 1000.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasJbzKind)
                            {
                                // JbzKind, PileType, HTypeText, UType1Text and UType2Text default
                                // to fixed Chinese labels. Those labels are what
                                // GetGzzJbzDataByProfile, GetLszDataByProfile and
                                // GetRennetixDataByProfile return for profiles whose values were
                                // never written.
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN JbzKind TEXT DEFAULT '双轴700'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasPileHeight)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN PileHeight REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasPileType)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN PileType TEXT DEFAULT '拉森IV型'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasDrawPileGroup)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN DrawPileGroup INTEGER DEFAULT 0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasHTypeText)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN HTypeText TEXT DEFAULT 'H型钢'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasUType1Text)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN UType1Text TEXT DEFAULT 'U型桩'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasUType2Text)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN UType2Text TEXT DEFAULT 'U型桩'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasUTypePileLength)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN UTypePileLength REAL DEFAULT 0.0";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasHBlockName)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN HBlockName TEXT DEFAULT 'H01'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasU1BlockName)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN U1BlockName TEXT DEFAULT 'U01'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            if (!hasU2BlockName)
                            {
                                string addColumn = "ALTER TABLE ProfileInfo ADD COLUMN U2BlockName TEXT DEFAULT 'U02'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            // 提交事务
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            // 回滚事务
                            transaction.Rollback();
                            // The wrapped exception does not leave this method, because the outer
                            // catch below discards it. CreateTables and the constructor therefore
                            // carry on, and a missing column only becomes visible when a later
                            // SELECT or UPDATE names it.
                            throw new Exception("更新ProfileInfo表结构失败: " + ex.Message, ex);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 静默处理表结构更新失败的情况
            }
        }

        /// <summary>
        /// 检查并更新MilevelComponentInfo表结构
        /// </summary>
        private void CheckAndUpdateMilevelComponentTableStructure()
        {
            // Adds FilePath to MilevelComponentInfo tables that lack it. Rows that gain the column
            // read an empty string.
            try
            {
                // 检查表是否存在必要的列
                string checkColumns = "PRAGMA table_info(MilevelComponentInfo)";
                DataTable columns = ExecuteQuery(checkColumns);
                
                bool hasFilePath = false;
                
                foreach (DataRow row in columns.Rows)
                {
                    string columnName = row["name"].ToString();
                    if (columnName == "FilePath") hasFilePath = true;
                }
                
                // 如果结构不完整，更新表结构
                if (!hasFilePath)
                {
                    // 使用事务确保结构更新的原子性
                    using (SQLiteTransaction transaction = this.connection.BeginTransaction())
                    {
                        try
                        {
                            // 添加缺失的列
                            if (!hasFilePath)
                            {
                                string addColumn = "ALTER TABLE MilevelComponentInfo ADD COLUMN FilePath TEXT DEFAULT ''";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            // 提交事务
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            // 回滚事务
                            transaction.Rollback();
                            // Like the profile check, this wrapped exception is swallowed by the
                            // outer catch of the same method.
                            throw new Exception("更新MilevelComponentInfo表结构失败: " + ex.Message, ex);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 静默处理表结构更新失败的情况
            }
        }

        /// <summary>
        /// 检查并更新SupportingInfo表结构
        /// </summary>
        private void CheckAndUpdateSupportingTableStructure()
        {
            // This is a private method and is only called from CheckAndUpdateTableStructure, which
            // runs after the CREATE statements. SupportingInfo therefore exists by the time it
            // runs, and only a table that lacks SupportType gets altered.
            try
            {
                // 检查表是否存在必要的列
                string checkColumns = "PRAGMA table_info(SupportingInfo)";
                DataTable columns = ExecuteQuery(checkColumns);
                
                bool hasSupportType = false;
                
                foreach (DataRow row in columns.Rows)
                {
                    string columnName = row["name"].ToString();
                    if (columnName == "SupportType") hasSupportType = true;
                }
                
                // 如果结构不完整，更新表结构
                if (!hasSupportType)
                {
                    // 使用事务确保结构更新的原子性
                    using (SQLiteTransaction transaction = this.connection.BeginTransaction())
                    {
                        try
                        {
                            // 添加缺失的列
                            if (!hasSupportType)
                            {
                                // SQLite accepts ADD COLUMN with NOT NULL only when a non-null
                                // DEFAULT is given. The '混凝土' default fills every existing support
                                // row, and it is the same value InsertSupporting and
                                // InsertSupportings use when no type is supplied.
                                string addColumn = "ALTER TABLE SupportingInfo ADD COLUMN SupportType TEXT NOT NULL DEFAULT '混凝土'";
                                ExecuteNonQuery(addColumn, true);
                            }
                            
                            // 提交事务
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            // 回滚事务
                            transaction.Rollback();
                            // Swallowed by the outer catch, as in the other two column checks.
                            throw new Exception("更新SupportingInfo表结构失败: " + ex.Message, ex);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // 静默处理表结构更新失败的情况
            }
        }

        /// <summary>
        /// Rebuilt from databasePath on every read. Version=3 selects the SQLite 3 format, and no
        /// other options are set, so SQLite's default of not enforcing FOREIGN KEY clauses applies.
        /// The delete methods keep child rows consistent through the order of their statements.
        /// </summary>
        private string ConnectionString
        {
            get
            {
                return $"Data Source={databasePath};Version=3;";
            }
        }

        /// <summary>
        /// Does all setup eagerly. On return the file exists, the connection is open and the CREATE
        /// statements have run; otherwise InitializeDatabase has thrown an exception wrapping the
        /// cause.
        /// </summary>
        public SQLiteDatabaseManager(string databasePath)
        {
            this.databasePath = databasePath;
            InitializeDatabase();
        }

        /// <summary>
        /// 初始化数据库
        /// </summary>
        private void InitializeDatabase()
        {
            // Order matters here. The folder must exist before CreateFile, and the connection must
            // be open before CreateTables, because the schema checks begin transactions on it,
            // which requires an open connection.
            try
            {
                // 确保数据库文件目录存在
                string directory = Path.GetDirectoryName(databasePath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // 创建数据库文件
                if (!File.Exists(databasePath))
                {
                    // Runs only when no file is at the path, so an existing database is opened
                    // with its data as is.
                    SQLiteConnection.CreateFile(databasePath);
                }

                connection = new SQLiteConnection(ConnectionString);
                connection.Open();

                // 创建表结构
                CreateTables();
                
            }
            catch (Exception ex)
            {
                // The message adds no detail of its own; the actual cause is only available
                // through InnerException.
                throw new Exception($"数据库初始化失败", ex);
            }
        }

        /// <summary>
        /// 创建数据库表
        /// </summary>
        private void CreateTables()
        {
            // 项目表
            string createProjectTable = @"
                CREATE TABLE IF NOT EXISTS ProjectInfo (
                    ProjectId INTEGER PRIMARY KEY AUTOINCREMENT,
                    ProjectName TEXT NOT NULL,
                    ProjectPath TEXT NOT NULL,
                    CreatedTime TEXT NOT NULL,
                    ModifiedTime TEXT NOT NULL,
                    Description TEXT
                );";

            // 剖面表
            string createProfileTable = @"
                CREATE TABLE IF NOT EXISTS ProfileInfo (
                    ProfileId INTEGER PRIMARY KEY AUTOINCREMENT,
                    ProjectId INTEGER NOT NULL,
                    ProfileName TEXT NOT NULL,
                    WallType TEXT NOT NULL,
                    ProfileIndex INTEGER NOT NULL,
                    FoundationDepth REAL DEFAULT 0.0,
                    GroundElevation REAL DEFAULT 0.0,
                    CreatedTime TEXT NOT NULL,
                    FOREIGN KEY (ProjectId) REFERENCES ProjectInfo(ProjectId)
                );";

            // 检查并更新剖面表结构（移到表创建之前）
            CheckAndUpdateProfileTableStructure();
            
            // 检查并更新理正组件表结构
            CheckAndUpdateMilevelComponentTableStructure();
            
            // 土层表
            string createSoilLayerTable = @"
                CREATE TABLE IF NOT EXISTS SoilLayer (
                    LayerId INTEGER PRIMARY KEY AUTOINCREMENT,
                    ProfileId INTEGER NOT NULL,
                    LayerNo TEXT NOT NULL,
                    SoilType TEXT,
                    SoilThickness REAL,
                    SoilDensity REAL,
                    Soil_C REAL,
                    Soil_fai REAL,
                    CreatedTime TEXT NOT NULL,
                    FOREIGN KEY (ProfileId) REFERENCES ProfileInfo(ProfileId)
                );";

            // 放坡表
            string createSlopeTable = @"
                CREATE TABLE IF NOT EXISTS SlopeInfo (
                    SlopeId INTEGER PRIMARY KEY AUTOINCREMENT,
                    ProfileId INTEGER NOT NULL,
                    SlopeHeight REAL,
                    SlopeWidth REAL,
                    PlatformWidth REAL,
                    CreatedTime TEXT NOT NULL,
                    FOREIGN KEY (ProfileId) REFERENCES ProfileInfo(ProfileId)
                );";

            // 支撑表
            string createSupportingTable = @"
                    CREATE TABLE IF NOT EXISTS SupportingInfo (
                        SupportingId INTEGER PRIMARY KEY AUTOINCREMENT,
                        ProfileId INTEGER NOT NULL,
                        SupportType TEXT NOT NULL DEFAULT '混凝土',
                        SupportingDepth REAL,
                        SupportingElevation REAL,
                        CreatedTime TEXT NOT NULL,
                        FOREIGN KEY (ProfileId) REFERENCES ProfileInfo(ProfileId)
                    );";

            // 混凝土支撑参数表
            string createConcreteSupportParams = @"
                CREATE TABLE IF NOT EXISTS ConcreteSupportParams (
                    SupportingId INTEGER PRIMARY KEY,
                    Height REAL NOT NULL,
                    Width REAL NOT NULL,
                    ConcreteGrade TEXT NOT NULL,
                    FOREIGN KEY (SupportingId) REFERENCES SupportingInfo(SupportingId)
                );";

            // 圆钢管支撑参数表
            string createCircularSteelSupportParams = @"
                CREATE TABLE IF NOT EXISTS CircularSteelSupportParams (
                    SupportingId INTEGER PRIMARY KEY,
                    Diameter REAL NOT NULL,
                    WallThickness REAL NOT NULL,
                    Count INTEGER NOT NULL DEFAULT 1,
                    FOREIGN KEY (SupportingId) REFERENCES SupportingInfo(SupportingId)
                );";

            // 加固表
            string createReinforcementTable = @"
                CREATE TABLE IF NOT EXISTS ReinforcementInfo (
                    ReinforcementId INTEGER PRIMARY KEY AUTOINCREMENT,
                    ProfileId INTEGER NOT NULL,
                    ReinforcementDepth REAL,
                    ReinforcementThickness REAL,
                    ReinforcementWidth REAL,
                    CreatedTime TEXT NOT NULL,
                    FOREIGN KEY (ProfileId) REFERENCES ProfileInfo(ProfileId)
                );";

            // 挡墙参数表
            string createWallParametersTable = @"
                CREATE TABLE IF NOT EXISTS WallParameters (
                    ParameterId INTEGER PRIMARY KEY AUTOINCREMENT,
                    ProfileId INTEGER NOT NULL,
                    ParamKey TEXT NOT NULL,
                    ParamValue TEXT NOT NULL,
                    CreatedTime TEXT NOT NULL,
                    ModifiedTime TEXT NOT NULL,
                    FOREIGN KEY (ProfileId) REFERENCES ProfileInfo(ProfileId)
                );";

            // 挡墙参数表索引
            string createWallParametersProfileIdIndex = @"
                CREATE INDEX IF NOT EXISTS idx_wallparameters_profileid 
                ON WallParameters(ProfileId);";
                
            // 挡墙参数键索引
            string createWallParametersParamKeyIndex = @"
                CREATE INDEX IF NOT EXISTS idx_wallparameters_paramkey 
                ON WallParameters(ProfileId, ParamKey);";
                
            // 理正组件表
            string createMilevelComponentTable = @"
                CREATE TABLE IF NOT EXISTS MilevelComponentInfo (
                    ComponentId INTEGER PRIMARY KEY AUTOINCREMENT,
                    ProjectId INTEGER NOT NULL,
                    ComponentName TEXT NOT NULL,
                    ComponentType TEXT NOT NULL,
                    ComponentIndex INTEGER NOT NULL,
                    FilePath TEXT DEFAULT '',
                    CreatedTime TEXT NOT NULL,
                    FOREIGN KEY (ProjectId) REFERENCES ProjectInfo(ProjectId)
                );";
                
            // 理正组件参数表
            string createMilevelComponentParamsTable = @"
                CREATE TABLE IF NOT EXISTS MilevelComponentParams (
                    ParamId INTEGER PRIMARY KEY AUTOINCREMENT,
                    ComponentId INTEGER NOT NULL,
                    ParamKey TEXT NOT NULL,
                    ParamValue TEXT NOT NULL,
                    CreatedTime TEXT NOT NULL,
                    ModifiedTime TEXT NOT NULL,
                    FOREIGN KEY (ComponentId) REFERENCES MilevelComponentInfo(ComponentId)
                );";
                
            // 理正组件表索引
            string createMilevelComponentProjectIdIndex = @"
                CREATE INDEX IF NOT EXISTS idx_milevelcomponent_projectid 
                ON MilevelComponentInfo(ProjectId);";
                
            // 理正组件类型索引
            string createMilevelComponentTypeIndex = @"
                CREATE INDEX IF NOT EXISTS idx_milevelcomponent_type 
                ON MilevelComponentInfo(ProjectId, ComponentType);";
                
            // 理正组件参数表索引
            string createMilevelComponentParamsComponentIdIndex = @"
                CREATE INDEX IF NOT EXISTS idx_milevelcomponentparams_componentid 
                ON MilevelComponentParams(ComponentId);";
                
            // This composite index leads with ComponentId, so it also serves queries that filter
            // on ComponentId alone, such as GetMilevelComponentParams and the per-component delete
            // in SaveMilevelComponentParams.
            string createMilevelComponentParamsParamKeyIndex = @"
                CREATE INDEX IF NOT EXISTS idx_milevelcomponentparams_paramkey 
                ON MilevelComponentParams(ComponentId, ParamKey);";

            // 按依赖顺序执行SQL语句
            ExecuteNonQuery(createProjectTable);
            // Every CREATE uses IF NOT EXISTS, so on an existing file these statements leave
            // tables and data untouched, and column changes are left to the schema checks.
            // Creation follows the FOREIGN KEY targets: ProjectInfo first, then ProfileInfo, then
            // the tables keyed on ProfileId.
            ExecuteNonQuery(createProfileTable);
            ExecuteNonQuery(createSoilLayerTable);
            ExecuteNonQuery(createSlopeTable);
            // SupportingInfo is created before ConcreteSupportParams and
            // CircularSteelSupportParams because both use SupportingId as their primary key and
            // reference it.
            ExecuteNonQuery(createSupportingTable);
            ExecuteNonQuery(createConcreteSupportParams);
            ExecuteNonQuery(createCircularSteelSupportParams);
            ExecuteNonQuery(createReinforcementTable);
            ExecuteNonQuery(createWallParametersTable);
            // MilevelComponentInfo must exist before MilevelComponentParams, whose ComponentId
            // references it.
            ExecuteNonQuery(createMilevelComponentTable);
            ExecuteNonQuery(createMilevelComponentParamsTable);
            // Indexes run after every table exists. Both WallParameters indexes start with
            // ProfileId, matching the WHERE ProfileId filters used by SaveWallParameters,
            // GetWallParameters, DeleteWallParameters and DeleteProfiles.
            ExecuteNonQuery(createWallParametersProfileIdIndex);
            ExecuteNonQuery(createWallParametersParamKeyIndex);
            ExecuteNonQuery(createMilevelComponentProjectIdIndex);
            ExecuteNonQuery(createMilevelComponentTypeIndex);
            ExecuteNonQuery(createMilevelComponentParamsComponentIdIndex);
            // Not UNIQUE either. One row per key and component relies on
            // SaveMilevelComponentParams clearing the component before inserting.
            ExecuteNonQuery(createMilevelComponentParamsParamKeyIndex);
            
            // 检查是否需要更新表结构
            CheckAndUpdateTableStructure();
        }
        
        /// <summary>
        /// 检查并更新表结构
        /// </summary>
        private void CheckAndUpdateTableStructure()
        {
            // Runs after every CREATE, so all tables exist. The three column-adding checks run
            // first. SoilLayer and SlopeInfo are handled differently: when any expected column is
            // missing, the table is read into memory, dropped, recreated and refilled row by row.
            // None of this runs in a transaction, and the outer catch discards every error.
            try
            {
                // 检查ProfileInfo表结构
                CheckAndUpdateProfileTableStructure();
                
                // 检查MilevelComponentInfo表结构
                CheckAndUpdateMilevelComponentTableStructure();
                
                // 检查SupportingInfo表结构
                CheckAndUpdateSupportingTableStructure();
                
                // 检查SoilLayer表是否包含所有必要列
                string checkSoilLayerColumns = @"
                    SELECT COUNT(*) as column_count 
                    FROM pragma_table_info('SoilLayer') 
                    WHERE name IN ('SoilThickness', 'SoilDensity', 'Soil_C', 'Soil_fai')";
                
                int columnCount = Convert.ToInt32(ExecuteQuery(checkSoilLayerColumns).Rows[0]["column_count"]);
                
                if (columnCount < 4)
                {
                    // 备份现有数据
                    string backupSql = "SELECT * FROM SoilLayer";
                    // The whole old table is read before the drop. The backup DataTable therefore
                    // keeps the old column set, which GetBackupValue checks column by column
                    // during the refill.
                    DataTable backupData = ExecuteQuery(backupSql);
                    
                    // 删除旧表
                    string dropTableSql = "DROP TABLE IF EXISTS SoilLayer";
                    // After this drop, the old rows exist only in backupData in memory.
                    ExecuteNonQuery(dropTableSql);
                    
                    // 重新创建表
                    string createTableSql = @"
                        CREATE TABLE IF NOT EXISTS SoilLayer (
                            LayerId INTEGER PRIMARY KEY AUTOINCREMENT,
                            ProfileId INTEGER NOT NULL,
                            LayerNo TEXT NOT NULL,
                            SoilType TEXT,
                            SoilThickness REAL,
                            SoilDensity REAL,
                            Soil_C REAL,
                            Soil_fai REAL,
                            CreatedTime TEXT NOT NULL,
                            FOREIGN KEY (ProfileId) REFERENCES ProfileInfo(ProfileId)
                        );";
                    // Uses the same definition as CreateTables, so a rebuilt table matches a
                    // freshly created one.
                    ExecuteNonQuery(createTableSql);
                    
                    // 恢复数据
                    if (backupData.Rows.Count > 0)
                    {
                        // Rows are reinserted one at a time with their own try, and a failing row
                        // is skipped while the rest continue. The DataRow indexer throws for a
                        // column the old table lacked. An old table without ProfileId, LayerNo,
                        // SoilType or CreatedTime therefore loses every row in this loop.
                        foreach (DataRow row in backupData.Rows)
                        {
                            try
                            {
                                string insertSql = @"
                                    INSERT INTO SoilLayer (ProfileId, LayerNo, SoilType, SoilThickness, SoilDensity, Soil_C, Soil_fai, CreatedTime)
                                    VALUES (@ProfileId, @LayerNo, @SoilType, @SoilThickness, @SoilDensity, @Soil_C, @Soil_fai, @CreatedTime)";
                                
                                // LayerId is not copied, so rows receive new AUTOINCREMENT ids.
                                // The four soil values go through GetBackupValue and become NULL
                                // when the old table had no such column.
                                SQLiteParameter[] parameters = new SQLiteParameter[]
                                {
                                    new SQLiteParameter("@ProfileId", row["ProfileId"]),
                                    new SQLiteParameter("@LayerNo", row["LayerNo"]),
                                    new SQLiteParameter("@SoilType", row["SoilType"] ?? DBNull.Value),
                                    new SQLiteParameter("@SoilThickness", GetBackupValue(row, "SoilThickness")),
                                    new SQLiteParameter("@SoilDensity", GetBackupValue(row, "SoilDensity")),
                                    new SQLiteParameter("@Soil_C", GetBackupValue(row, "Soil_C")),
                                    new SQLiteParameter("@Soil_fai", GetBackupValue(row, "Soil_fai")),
                                    new SQLiteParameter("@CreatedTime", row["CreatedTime"])
                                };
                                
                                ExecuteNonQuery(insertSql, parameters);
                            }
                            catch (Exception)
                            {
                                // 静默处理土层数据恢复失败的情况
                            }
                        }
                    }
                }
                
                // 检查SlopeInfo表是否包含所有必要列
                string checkSlopeInfoColumns = @"
                    SELECT COUNT(*) as column_count 
                    FROM pragma_table_info('SlopeInfo') 
                    WHERE name IN ('SlopeHeight', 'SlopeWidth', 'PlatformWidth')";
                
                // Uses the same one-row COUNT with three names: a result below 3 means at least
                // one slope column is missing.
                int slopeColumnCount = Convert.ToInt32(ExecuteQuery(checkSlopeInfoColumns).Rows[0]["column_count"]);
                
                if (slopeColumnCount < 3)
                {
                    // 备份现有数据
                    string backupSlopeSql = "SELECT * FROM SlopeInfo";
                    // Reads the old rows before the drop, as with SoilLayer.
                    DataTable backupSlopeData = ExecuteQuery(backupSlopeSql);
                    
                    // 删除旧表
                    string dropSlopeTableSql = "DROP TABLE IF EXISTS SlopeInfo";
                    // From here on, the old slope rows exist only in backupSlopeData.
                    ExecuteNonQuery(dropSlopeTableSql);
                    
                    // 重新创建表
                    string createSlopeTableSql = @"
                        CREATE TABLE IF NOT EXISTS SlopeInfo (
                            SlopeId INTEGER PRIMARY KEY AUTOINCREMENT,
                            ProfileId INTEGER NOT NULL,
                            SlopeHeight REAL,
                            SlopeWidth REAL,
                            PlatformWidth REAL,
                            CreatedTime TEXT NOT NULL,
                            FOREIGN KEY (ProfileId) REFERENCES ProfileInfo(ProfileId)
                        );";
                    // Uses the same definition as the SlopeInfo CREATE in CreateTables.
                    ExecuteNonQuery(createSlopeTableSql);
                    
                    // 恢复数据
                    if (backupSlopeData.Rows.Count > 0)
                    {
                        // Each row has its own try, so a row missing ProfileId or CreatedTime in
                        // the old table is skipped without stopping the others.
                        foreach (DataRow row in backupSlopeData.Rows)
                        {
                            try
                            {
                                string insertSql = @"
                                    INSERT INTO SlopeInfo (ProfileId, SlopeHeight, SlopeWidth, PlatformWidth, CreatedTime)
                                    VALUES (@ProfileId, @SlopeHeight, @SlopeWidth, @PlatformWidth, @CreatedTime)";
                                
                                // ProfileId and CreatedTime carry over from the old SlopeInfo
                                // rows. SlopeHeight, SlopeWidth and PlatformWidth carry over where
                                // the old table had them and are NULL otherwise, and SlopeId is
                                // renumbered.
                                SQLiteParameter[] parameters = new SQLiteParameter[]
                                {
                                    new SQLiteParameter("@ProfileId", row["ProfileId"]),
                                    new SQLiteParameter("@SlopeHeight", GetBackupValue(row, "SlopeHeight")),
                                    new SQLiteParameter("@SlopeWidth", GetBackupValue(row, "SlopeWidth")),
                                    new SQLiteParameter("@PlatformWidth", GetBackupValue(row, "PlatformWidth")),
                                    new SQLiteParameter("@CreatedTime", row["CreatedTime"])
                                };
                                
                                ExecuteNonQuery(insertSql, parameters);
                            }
                            catch (Exception)
                            {
                                // 静默处理数据恢复失败的情况
                            }
                        }
                    }
                }
                
            }
            catch (Exception)
            {
                // 静默处理表结构更新失败的情况
            }
        }

        /// <summary>
        /// 取备份行中的列值，旧表没有该列时返回DBNull
        /// </summary>
        private static object GetBackupValue(DataRow row, string columnName)
        {
            // Checks the DataTable's column collection, not the stored value. An existing column
            // holding NULL already yields DBNull from the row, and an absent column yields
            // DBNull.Value here, so either way the INSERT writes NULL.
            return row.Table.Columns.Contains(columnName) ? row[columnName] : DBNull.Value;
        }

        /// <summary>
        /// 执行SQL语句（无返回值）
        /// </summary>
        public int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            // Forwards with inTransaction false, so the reopen check always runs. A call whose
            // second argument is a bool, such as ExecuteNonQuery(sql, true), binds to the other
            // overload instead. A call with only SQL arrives here with an empty parameter array.
            try
            {
                return ExecuteNonQuery(sql, false, parameters);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// 执行SQL语句（无返回值）
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="inTransaction">是否在事务中执行</param>
        /// <param name="parameters">参数</param>
        /// <returns>影响的行数</returns>
        public int ExecuteNonQuery(string sql, bool inTransaction, params SQLiteParameter[] parameters)
        {
            // Returns SQLite's changed-row count. For UPDATE and DELETE this is the number of rows
            // matched, so 0 means no row had that id. Callers such as UpdateProfileIndices and
            // UpdateProfileElevationInfoBatch count an item as done only when it is above zero.
            try
            {
                // 如果不是在事务中执行，需要确保连接处于打开状态
                if (!inTransaction)
                {
                    // Any state other than Open is handled by Close then Open. When the field is
                    // null, the null-conditional calls do nothing.
                    if (connection?.State != System.Data.ConnectionState.Open)
                    {
                        connection?.Close();
                        connection?.Open();
                    }
                }
                // 如果在事务中执行，假设连接已经由事务管理器确保打开状态

                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    // AddRange attaches the caller's parameter objects to this command.
                    // DeleteProject, DeleteProfile and DeleteProfiles pass one shared parameter
                    // object to several calls in a row.
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }
                    // The command is built without a transaction argument. Because SQLite
                    // transactions belong to the connection, a statement run while a transaction
                    // is open takes part in it, and that is what the inTransaction callers depend
                    // on.
                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 执行查询SQL（返回DataTable）
        /// </summary>
        public DataTable ExecuteQuery(string sql, params SQLiteParameter[] parameters)
        {
            // Uses the same reopen check as ExecuteNonQuery, with no inTransaction switch, so
            // queries also run inside any open transaction. The reader is fully loaded into a new
            // DataTable before the using blocks close it, so the returned table is detached from
            // the connection.
            try
            {
                // 确保连接是打开的
                if (this.connection?.State != System.Data.ConnectionState.Open)
                {
                    this.connection?.Close();
                    this.connection?.Open();
                }
                
                using (SQLiteCommand command = new SQLiteCommand(sql, this.connection))
                {
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    // For a batch such as INSERT followed by SELECT last_insert_rowid(), the
                    // INSERT runs first and the loaded rows come from the SELECT. InsertProject,
                    // InsertProfile and InsertMilevelComponent read their new id from Rows[0][0]
                    // on that basis.
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        DataTable dataTable = new DataTable();
                        dataTable.Load(reader);
                        return dataTable;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region 项目管理方法

        /// <summary>
        /// 插入项目記錄
        /// </summary>
        public int InsertProject(string projectName, string projectPath, string description = null)
        {
            // The INSERT and the SELECT last_insert_rowid() run as one batch on the same
            // connection, so the value returned is the new ProjectId. Both timestamps are local
            // time as 'yyyy-MM-dd HH:mm:ss' text. That fixed-width format sorts correctly as a
            // string, which the ORDER BY in GetAllProjects relies on.
            string sql = @"
                INSERT INTO ProjectInfo (ProjectName, ProjectPath, CreatedTime, ModifiedTime, Description)
                VALUES (@ProjectName, @ProjectPath, @CreatedTime, @ModifiedTime, @Description);
                SELECT last_insert_rowid();";

            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ProjectName", projectName),
                new SQLiteParameter("@ProjectPath", projectPath),
                new SQLiteParameter("@CreatedTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SQLiteParameter("@ModifiedTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SQLiteParameter("@Description", description)
            };

            // There is no check on the result here. Any failure, including a missing row, reaches
            // the caller as an unwrapped exception.
            DataTable result = ExecuteQuery(sql, parameters);
            return Convert.ToInt32(result.Rows[0][0]);
        }

        /// <summary>
        /// 更新項目修改時間
        /// </summary>
        public void UpdateProjectModifiedTime(int projectId)
        {
            // Writes the current local time in the same text format as InsertProject, which moves
            // this project to the top of GetAllProjects except for ties within the same second. An
            // id with no row changes nothing and raises no error.
            string sql = "UPDATE ProjectInfo SET ModifiedTime = @ModifiedTime WHERE ProjectId = @ProjectId";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ModifiedTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SQLiteParameter("@ProjectId", projectId)
            };

            ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 獲取所有項目記錄
        /// </summary>
        public DataTable GetAllProjects()
        {
            // DESC on the fixed-width text timestamps lists the most recently modified project
            // first. For example, '2024-03-09 10:00:00' sorts after '2024-03-10 09:00:00' under
            // DESC.
            string sql = "SELECT * FROM ProjectInfo ORDER BY ModifiedTime DESC";
            return ExecuteQuery(sql);
        }

        /// <summary>
        /// 獲取指定項目信息
        /// </summary>
        public DataTable GetProjectById(int projectId)
        {
            // Returns zero or one row, since ProjectId is the primary key; callers must check
            // Rows.Count.
            string sql = "SELECT * FROM ProjectInfo WHERE ProjectId = @ProjectId";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ProjectId", projectId)
            };

            return ExecuteQuery(sql, parameters);
        }

        #endregion

        #region 剖面管理方法

        /// <summary>
        /// 插入剖面記錄
        /// </summary>
        public int InsertProfile(int projectId, string profileName, string wallType, int profileIndex, double foundationDepth, double groundElevation)
        {
            // Stores an empty string in FilePath rather than NULL.
            return InsertProfile(projectId, profileName, wallType, profileIndex, foundationDepth, groundElevation, "");
        }

        /// <summary>
        /// 插入剖面記錄（包含文件路径）
        /// </summary>
        public int InsertProfile(int projectId, string profileName, string wallType, int profileIndex, double foundationDepth, double groundElevation, string filePath)
        {
            try
            {
                // Same INSERT and last_insert_rowid batch as InsertProject. None of the pile,
                // block or type columns are given values, so a new profile takes the DEFAULTs
                // declared when the schema check added them, for example PileSpacingValue 1000.0
                // and BlockName 'Gzz01'.
                string sql = @"
                    INSERT INTO ProfileInfo (ProjectId, ProfileName, WallType, ProfileIndex, FoundationDepth, GroundElevation, FilePath, CreatedTime)
                    VALUES (@ProjectId, @ProfileName, @WallType, @ProfileIndex, @FoundationDepth, @GroundElevation, @FilePath, @CreatedTime);
                    SELECT last_insert_rowid();";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProjectId", projectId),
                    new SQLiteParameter("@ProfileName", profileName),
                    new SQLiteParameter("@WallType", wallType),
                    new SQLiteParameter("@ProfileIndex", profileIndex),
                    new SQLiteParameter("@FoundationDepth", foundationDepth),
                    new SQLiteParameter("@GroundElevation", groundElevation),
                    new SQLiteParameter("@FilePath", filePath),
                    new SQLiteParameter("@CreatedTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
                };

                DataTable result = ExecuteQuery(sql, parameters);
                // A missing or NULL id is turned into an exception by the else branch. The catch
                // below then wraps that exception, and any SQL error, once more, so the message
                // gains a second prefix.
                if (result.Rows.Count > 0 && result.Rows[0][0] != DBNull.Value)
                {
                    return Convert.ToInt32(result.Rows[0][0]);
                }
                else
                {
                    throw new Exception("插入剖面信息失败：未能获取有效的剖面ID");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("插入剖面信息失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 插入剖面記錄（兼容旧版本）
        /// </summary>
        public int InsertProfile(int projectId, string profileName, string wallType, int profileIndex)
        {
            // 调用新方法，使用默认的标高值
            return InsertProfile(projectId, profileName, wallType, profileIndex, 0.0, 0.0);
        }

        /// <summary>
        /// 獲取項目下的所有剖面信息
        /// </summary>
        public DataTable GetProfilesByProject(int projectId)
        {
            try
            {
                // ORDER BY ProfileIndex gives the order maintained by UpdateProfileIndices and
                // UpdateProfileIndex. SELECT * includes every column added by the schema check.
                string sql = "SELECT * FROM ProfileInfo WHERE ProjectId = @ProjectId ORDER BY ProfileIndex ASC";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProjectId", projectId)
                };
                
                DataTable result = ExecuteQuery(sql, parameters);
                
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("获取项目剖面信息失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 獲取剖面的詳細信息
        /// </summary>
        public DataTable GetProfileInfo(int profileId)
        {
            try
            {
                string sql = "SELECT * FROM ProfileInfo WHERE ProfileId = @ProfileId";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };
                
                DataTable result = ExecuteQuery(sql, parameters);
                
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("获取剖面详细信息失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取灌注桩和搅拌桩数据
        /// </summary>
        public DataTable GetGzzJbzDataByProfile(int profileId)
        {
            try
            {
                // Returns zero or one row, since ProfileId is the primary key. GetSmwDataByProfile
                // runs exactly the same column list, so both return the same table for a given
                // profile.
                string sql = @"
                    SELECT 
                        ProfileId, ProfileName, WallType, FoundationDepth, GroundElevation,
                        PileTopElevation, PileLength, PileDiameter, PileSpacing, BlockName, BlockCenterText,
                        JBPileLength, JBPileDiameter, JBPileSpacing, RowofPile, WeakHardeningDepth,
                        JBBlockName, JBBlockCenterText, PileSpacingValue, JbzKind
                    FROM ProfileInfo 
                    WHERE ProfileId = @ProfileId";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };

                DataTable result = ExecuteQuery(sql, parameters);
                
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("获取灌注桩和搅拌桩数据失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取SMW工法数据
        /// </summary>
        public DataTable GetSmwDataByProfile(int profileId)
        {
            try
            {
                // The column list is identical to GetGzzJbzDataByProfile's; only the error message
                // differs.
                string sql = @"
                    SELECT 
                        ProfileId, ProfileName, WallType, FoundationDepth, GroundElevation,
                        PileTopElevation, PileLength, PileDiameter, PileSpacing, BlockName, BlockCenterText,
                        JBPileLength, JBPileDiameter, JBPileSpacing, RowofPile, WeakHardeningDepth,
                        JBBlockName, JBBlockCenterText, PileSpacingValue, JbzKind
                    FROM ProfileInfo 
                    WHERE ProfileId = @ProfileId";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };

                DataTable result = ExecuteQuery(sql, parameters);
                
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("获取SMW工法数据失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取HUW工法数据
        /// </summary>
        public DataTable GetRennetixDataByProfile(int profileId)
        {
            try
            {
                // Besides the real columns, HTypeText, UType1Text and UType2Text are repeated
                // under a series of alias names. This lets a caller find a value by whichever of
                // those column names it looks up. BlockCenterText is the shared column also read
                // by the other profile queries.
                string sql = @"
                    SELECT 
                        ProfileId, ProfileName, WallType, FoundationDepth, GroundElevation,
                        PileTopElevation, PileLength, HTypeText, UType1Text, UType2Text, 
                        PileSpacing, UTypePileLength, HBlockName, BlockCenterText, 
                        U1BlockName, U2BlockName,
                        -- 可能的替代字段名
                        HTypeText AS 'H型钢型号',
                        HTypeText AS 'H型钢规格',
                        HTypeText AS '型钢类型',
                        HTypeText AS '型钢型号',
                        HTypeText AS '型钢规格',
                        HTypeText AS 'H型钢',
                        HTypeText AS '型钢',
                        UType1Text AS 'U型板桩1型号',
                        UType1Text AS 'U型板桩1规格',
                        UType1Text AS '板桩1型号',
                        UType1Text AS '板桩1规格',
                        UType1Text AS '板桩1',
                        UType1Text AS 'U型板桩型号',
                        UType1Text AS 'U型板桩规格',
                        UType1Text AS '板桩型号',
                        UType1Text AS '板桩规格',
                        UType2Text AS 'U型板桩2型号',
                        UType2Text AS 'U型板桩2规格',
                        UType2Text AS '板桩2型号',
                        UType2Text AS '板桩2规格',
                        UType2Text AS '板桩2',
                        UType2Text AS 'U型板桩型号',
                        UType2Text AS 'U型板桩规格',
                        UType2Text AS '板桩型号',
                        UType2Text AS '板桩规格'
                    FROM ProfileInfo 
                    WHERE ProfileId = @ProfileId";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };

                DataTable result = ExecuteQuery(sql, parameters);
                
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("获取HUW工法数据失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 更新HUW工法参数
        /// </summary>
        public int UpdateRennetixParams(int profileId, 
            double pileTopElevation, double pileLength,
            string hTypeText, string uType1Text, string uType2Text,
            double pileSpacing, double uTypePileLength,
            string hBlockName, string blockCenterText,
            string u1BlockName, string u2BlockName)
        {
            try
            {
                // BlockCenterText is the same column that GetGzzJbzDataByProfile and
                // GetLszDataByProfile read, so saving RENNETIX values also changes what those queries
                // return.
                string sql = @"
                    UPDATE ProfileInfo 
                    SET PileTopElevation = @PileTopElevation,
                        PileLength = @PileLength,
                        HTypeText = @HTypeText,
                        UType1Text = @UType1Text,
                        UType2Text = @UType2Text,
                        PileSpacing = @PileSpacing,
                        UTypePileLength = @UTypePileLength,
                        HBlockName = @HBlockName,
                        BlockCenterText = @BlockCenterText,
                        U1BlockName = @U1BlockName,
                        U2BlockName = @U2BlockName
                    WHERE ProfileId = @ProfileId";

                // Null text arguments are stored as empty strings, not NULL, so later reads see ''
                // rather than the column default. Numeric arguments are written exactly as given.
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@PileTopElevation", pileTopElevation),
                    new SQLiteParameter("@PileLength", pileLength),
                    new SQLiteParameter("@HTypeText", hTypeText ?? ""),
                    new SQLiteParameter("@UType1Text", uType1Text ?? ""),
                    new SQLiteParameter("@UType2Text", uType2Text ?? ""),
                    new SQLiteParameter("@PileSpacing", pileSpacing),
                    new SQLiteParameter("@UTypePileLength", uTypePileLength),
                    new SQLiteParameter("@HBlockName", hBlockName ?? ""),
                    new SQLiteParameter("@BlockCenterText", blockCenterText ?? ""),
                    new SQLiteParameter("@U1BlockName", u1BlockName ?? ""),
                    new SQLiteParameter("@U2BlockName", u2BlockName ?? ""),
                    new SQLiteParameter("@ProfileId", profileId)
                };

                // Returns 1 when the profile exists and 0 when the id matches no row. A missing
                // profile does not raise an exception.
                return ExecuteNonQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("更新HUW工法参数失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取拉森钢板桩数据
        /// </summary>
        public DataTable GetLszDataByProfile(int profileId)
        {
            try
            {
                // PileHeight, PileType and DrawPileGroup appear only in this query. PileLength,
                // PileSpacing, BlockName and BlockCenterText are the same columns that
                // GetGzzJbzDataByProfile returns, so writing them for one wall type changes what
                // the other query sees.
                string sql = @"
                    SELECT 
                        ProfileId, ProfileName, WallType, FoundationDepth, GroundElevation,
                        PileTopElevation, PileLength, PileHeight, PileSpacing, BlockName, BlockCenterText,
                        PileType, DrawPileGroup
                    FROM ProfileInfo 
                    WHERE ProfileId = @ProfileId";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };

                DataTable result = ExecuteQuery(sql, parameters);
                
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("获取拉森钢板桩数据失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取项目下最大的剖面索引
        /// </summary>
        public int GetMaxProfileIndex(int projectId)
        {
            // MAX over no rows gives one row holding NULL, which the DBNull check turns into the
            // fallback 0. For example, indexes 1, 2 and 5 give 5, not 3. Unlike
            // GetNextMilevelComponentIndex, this returns the maximum itself rather than max+1, and
            // it turns errors into 0 instead of throwing.
            string sql = "SELECT MAX(ProfileIndex) as MaxIndex FROM ProfileInfo WHERE ProjectId = @ProjectId";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ProjectId", projectId)
            };

            try
            {
                DataTable result = ExecuteQuery(sql, parameters);
                if (result.Rows.Count > 0 && result.Rows[0]["MaxIndex"] != DBNull.Value)
                {
                    return Convert.ToInt32(result.Rows[0]["MaxIndex"]);
                }
            }
            catch (Exception)
            {
                // 静默处理最大剖面索引获取失败
            }

            return 0; // 如果没有记录或出错，返回0
        }

        /// <summary>
        /// 更新剖面的序号
        /// </summary>
        public int UpdateProfileIndex(int profileId, int newIndex)
        {
            // Returns 1 if the profile exists and 0 otherwise; other profiles' indexes are left as
            // they are, so duplicates are possible.
            string sql = "UPDATE ProfileInfo SET ProfileIndex = @ProfileIndex WHERE ProfileId = @ProfileId";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ProfileIndex", newIndex),
                new SQLiteParameter("@ProfileId", profileId)
            };

            return ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 更新项目中所有剖面的序号（重新排序）
        /// </summary>
        public int UpdateProfileIndices(int projectId, List<int> profileIds)
        {
            // A null or empty list returns 0 without touching the database.
            if (profileIds == null || profileIds.Count == 0)
                return 0;

            int updatedCount = 0;
            // Each update commits on its own, so a failure partway through leaves the earlier
            // profiles renumbered and throws. An id that matches no row is not counted, so the
            // result can be smaller than profileIds.Count.
            for (int i = 0; i < profileIds.Count; i++)
            {
                int newIndex = i + 1; // 序号从1开始
                int result = UpdateProfileIndex(profileIds[i], newIndex);
                if (result > 0)
                    updatedCount++;
            }

            return updatedCount;
        }

        /// <summary>
        /// 更新剖面的基坑标高数据
        /// </summary>
        public int UpdateProfileElevationInfo(int profileId, double foundationDepth, double groundElevation)
        {
            try
            {
                string sql = @"
                    UPDATE ProfileInfo 
                    SET FoundationDepth = @FoundationDepth, GroundElevation = @GroundElevation 
                    WHERE ProfileId = @ProfileId";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@FoundationDepth", foundationDepth),
                    new SQLiteParameter("@GroundElevation", groundElevation),
                    new SQLiteParameter("@ProfileId", profileId)
                };

                return ExecuteNonQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("更新剖面标高信息失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 批量更新剖面的基坑标高数据（优化性能）
        /// </summary>
        public int UpdateProfileElevationInfoBatch(Dictionary<int, (double foundationDepth, double groundElevation)> profileUpdates)
        {
            // Null or empty input returns 0 without opening anything.
            if (profileUpdates == null || profileUpdates.Count == 0)
                return 0;

            int updatedCount = 0;
            // Records whether this call is the one opening the connection, so the finally block
            // can put it back in the same state.
            bool wasClosed = connection.State != System.Data.ConnectionState.Open;

            try
            {
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Open();
                }
                // All updates share one transaction, so any failure rolls back every earlier
                // update in the batch. The returned count only ever describes a committed batch;
                // for example, three entries where one id has no row commit and return 2.
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        foreach (var update in profileUpdates)
                        {
                            int profileId = update.Key;
                            double foundationDepth = update.Value.foundationDepth;
                            double groundElevation = update.Value.groundElevation;

                            string sql = @"
                                UPDATE ProfileInfo 
                                SET FoundationDepth = @FoundationDepth, GroundElevation = @GroundElevation 
                                WHERE ProfileId = @ProfileId";

                            SQLiteParameter[] parameters = new SQLiteParameter[]
                            {
                                new SQLiteParameter("@FoundationDepth", foundationDepth),
                                new SQLiteParameter("@GroundElevation", groundElevation),
                                new SQLiteParameter("@ProfileId", profileId)
                            };

                            // Unlike most methods, this one builds its commands directly with the
                            // transaction argument instead of going through ExecuteNonQuery.
                            using (var command = new SQLiteCommand(sql, connection, transaction))
                            {
                                command.Parameters.AddRange(parameters);
                                int result = command.ExecuteNonQuery();
                                if (result > 0)
                                {
                                    updatedCount++;
                                }
                            }
                        }

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        // This exception is caught by the outer catch and wrapped again, so its
                        // message carries the prefix twice.
                        throw new Exception("批量更新剖面标高信息失败: " + ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("批量更新剖面标高信息失败: " + ex.Message, ex);
            }
            finally
            {
                // The finally closes the connection only when this method opened it, so a
                // connection that was open before the call stays open for the other methods.
                if (wasClosed && connection.State == System.Data.ConnectionState.Open)
                {
                    // Closes only a connection this method opened. The next ExecuteQuery or
                    // ExecuteNonQuery call reopens it on demand.
                    connection.Close();
                }
            }

            return updatedCount;
        }

        /// <summary>
        /// 检查项目中是否已存在相同名称的剖面
        /// </summary>
        public bool IsProfileNameUnique(int projectId, string profileName)
        {
            // COUNT(*) always returns one row. The method returns true when no profile in that
            // project has exactly this name. SQLite's default binary comparison treats 'A-1' and
            // 'a-1' as different names.
            string sql = "SELECT COUNT(*) FROM ProfileInfo WHERE ProjectId = @ProjectId AND ProfileName = @ProfileName";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ProjectId", projectId),
                new SQLiteParameter("@ProfileName", profileName)
            };

            DataTable result = ExecuteQuery(sql, parameters);
            return result.Rows.Count <= 0 || Convert.ToInt32(result.Rows[0][0]) == 0;
        }
        #endregion

        #region 分析方法
        
        /// <summary>
        /// 获取项目下所有支撑信息
        /// </summary>
        public DataTable GetSupportingInfoByProjectId(int projectId)
        {
            try
            {
                // The join keeps only supports whose ProfileId matches a profile in the project.
                // SupportingId is AUTOINCREMENT, so ordering by it gives insertion order across
                // all of the project's profiles.
                string sql = @"SELECT s.* FROM SupportingInfo s 
                              JOIN ProfileInfo p ON s.ProfileId = p.ProfileId 
                              WHERE p.ProjectId = @ProjectId 
                              ORDER BY s.SupportingId ASC";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProjectId", projectId)
                };
                
                return ExecuteQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("获取支撑信息失败: " + ex.Message, ex);
            }
        }
        
        /// <summary>
        /// 获取剖面的支撑信息
        /// </summary>
        public DataTable GetSupportingInfoByProfileId(int profileId)
        {
            try
            {
                // Ordered by SupportingId, which is insertion order for this profile's supports.
                string sql = "SELECT * FROM SupportingInfo WHERE ProfileId = @ProfileId ORDER BY SupportingId ASC";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };
                
                return ExecuteQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("获取支撑信息失败: " + ex.Message, ex);
            }
        }
        
        /// <summary>
        /// 获取混凝土支撑参数（参数化查询）
        /// </summary>
        public DataTable GetConcreteSupportParams(int supportingId)
        {
            try
            {
                // SupportingId is this table's primary key, so the result has zero or one row.
                // Which table holds a support's dimensions is for the caller to decide from
                // SupportType.
                string sql = "SELECT * FROM ConcreteSupportParams WHERE SupportingId = @SupportingId";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@SupportingId", supportingId)
                };
                
                return ExecuteQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("获取混凝土支撑参数失败: " + ex.Message, ex);
            }
        }
        
        /// <summary>
        /// 获取圆钢管支撑参数（参数化查询）
        /// </summary>
        public DataTable GetCircularSteelSupportParams(int supportingId)
        {
            try
            {
                // Zero or one row for the same reason as the concrete parameters: SupportingId is
                // the primary key.
                string sql = "SELECT * FROM CircularSteelSupportParams WHERE SupportingId = @SupportingId";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@SupportingId", supportingId)
                };
                
                return ExecuteQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("获取圆钢管支撑参数失败: " + ex.Message, ex);
            }
        }
        
        /// <summary>
        /// 获取剖面的放坡信息
        /// </summary>
        public DataTable GetSlopeInfoByProfileId(int profileId)
        {
            try
            {
                string sql = "SELECT * FROM SlopeInfo WHERE ProfileId = @ProfileId ORDER BY SlopeId ASC";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };
                
                return ExecuteQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("获取放坡信息失败: " + ex.Message, ex);
            }
        }
        
        /// <summary>
        /// 获取剖面的加固信息
        /// </summary>
        public DataTable GetReinforcementInfoByProfileId(int profileId)
        {
            try
            {
                string sql = "SELECT * FROM ReinforcementInfo WHERE ProfileId = @ProfileId ORDER BY ReinforcementId ASC";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };
                
                return ExecuteQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("获取加固信息失败: " + ex.Message, ex);
            }
        }

        #endregion

        #region 清理方法

        /// <summary>
        /// 删除项目及其关联的所有数据
        /// </summary>
        public void DeleteProject(int projectId)
        {
            // 首先删除与项目关联的剖面数据（级联删除）
            string deleteSoilLayersSql = "DELETE FROM SoilLayer WHERE ProfileId IN (SELECT ProfileId FROM ProfileInfo WHERE ProjectId = @ProjectId)";
            string deleteSlopeInfoSql = "DELETE FROM SlopeInfo WHERE ProfileId IN (SELECT ProfileId FROM ProfileInfo WHERE ProjectId = @ProjectId)";
            string deleteSupportingInfoSql = "DELETE FROM SupportingInfo WHERE ProfileId IN (SELECT ProfileId FROM ProfileInfo WHERE ProjectId = @ProjectId)";
            string deleteReinforcementInfoSql = "DELETE FROM ReinforcementInfo WHERE ProfileId IN (SELECT ProfileId FROM ProfileInfo WHERE ProjectId = @ProjectId)";
            string deleteProfilesSql = "DELETE FROM ProfileInfo WHERE ProjectId = @ProjectId";
            string deleteMilevelComponentParamsSql = "DELETE FROM MilevelComponentParams WHERE ComponentId IN (SELECT ComponentId FROM MilevelComponentInfo WHERE ProjectId = @ProjectId)";
            string deleteMilevelComponentsSql = "DELETE FROM MilevelComponentInfo WHERE ProjectId = @ProjectId";
            string deleteProjectSql = "DELETE FROM ProjectInfo WHERE ProjectId = @ProjectId";

            // One parameter object serves all eight statements; each ExecuteNonQuery call attaches
            // it to a new command.
            SQLiteParameter param = new SQLiteParameter("@ProjectId", projectId);

            // Child rows go first. The SoilLayer, SlopeInfo, SupportingInfo and ReinforcementInfo
            // deletes find their rows through ProfileInfo, so the profile rows must still exist
            // when they run. Component params likewise go before MilevelComponentInfo. Each
            // statement commits on its own, so if one fails, the ones before it stay applied.
            ExecuteNonQuery(deleteSoilLayersSql, param);
            ExecuteNonQuery(deleteSlopeInfoSql, param);
            ExecuteNonQuery(deleteSupportingInfoSql, param);
            ExecuteNonQuery(deleteReinforcementInfoSql, param);
            ExecuteNonQuery(deleteProfilesSql, param);
            ExecuteNonQuery(deleteMilevelComponentParamsSql, param);
            ExecuteNonQuery(deleteMilevelComponentsSql, param);
            ExecuteNonQuery(deleteProjectSql, param);
        }

        /// <summary>
        /// 检查孤立的理正组件参数数据
        /// </summary>
        public DataTable CheckOrphanedMilevelComponentParams()
        {
            try
            {
                // LEFT JOIN with IS NULL keeps the params whose ComponentId has no row in
                // MilevelComponentInfo.
                string sql = @"
                    SELECT p.* 
                    FROM MilevelComponentParams p 
                    LEFT JOIN MilevelComponentInfo c ON p.ComponentId = c.ComponentId 
                    WHERE c.ComponentId IS NULL";
                return ExecuteQuery(sql);
            }
            catch (Exception ex)
            {
                throw new Exception("检查孤立的理正组件参数数据失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 清理孤立的理正组件参数数据
        /// </summary>
        public int CleanupOrphanedMilevelComponentParams()
        {
            try
            {
                // 删除孤立的理正组件参数
                string deleteOrphanedParamsSql = @"
                    DELETE FROM MilevelComponentParams 
                    WHERE ComponentId NOT IN (SELECT ComponentId FROM MilevelComponentInfo)";

                // ComponentId in MilevelComponentInfo is an INTEGER PRIMARY KEY and is never NULL,
                // so NOT IN never evaluates to unknown and every orphan is matched.
                ExecuteNonQuery(deleteOrphanedParamsSql);
                
                // 返回删除的记录数
                string countSql = "SELECT changes()";
                // changes() reports the rows changed by the last INSERT, UPDATE or DELETE
                // completed on this connection. That is the DELETE just above, provided nothing
                // else runs on the shared connection in between; with no orphans it returns 0.
                return Convert.ToInt32(ExecuteQuery(countSql).Rows[0][0]);
            }
            catch (Exception ex)
            {
                throw new Exception("清理孤立的理正组件参数数据失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void CloseConnection()
        {
            // Closing only when the state is Open makes repeated calls harmless. The connection
            // object stays allocated, and ExecuteQuery or ExecuteNonQuery will reopen it on their
            // next call.
            if (connection != null && connection.State == System.Data.ConnectionState.Open)
            {
                connection.Close();
            }
        }

        public void Dispose()
        {
            // Dispose(true) closes and disposes the connection, and SuppressFinalize stops the
            // finalizer from running on this instance afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Only the disposing path touches the connection. The finalizer passes false and
                // leaves the managed connection to its own cleanup.
                if (disposing)
                {
                    CloseConnection();
                    connection?.Dispose();
                }
                disposed = true;
            }
        }

        ~SQLiteDatabaseManager()
        {
            // On the finalizer path, the only effect is marking the instance as disposed.
            Dispose(false);
        }
        #endregion

        #region 理正组件管理方法

        /// <summary>
        /// 插入理正组件记录
        /// </summary>
        public int InsertMilevelComponent(int projectId, string componentName, string componentType, int componentIndex, string createdTime)
        {
            // Stores an empty string in FilePath rather than NULL.
            return InsertMilevelComponent(projectId, componentName, componentType, componentIndex, createdTime, "");
        }

        /// <summary>
        /// 插入理正组件记录（包含文件路径）
        /// </summary>
        public int InsertMilevelComponent(int projectId, string componentName, string componentType, int componentIndex, string createdTime, string filePath)
        {
            try
            {
                // Same INSERT and last_insert_rowid batch as InsertProfile. CreatedTime is
                // whatever string the caller passes rather than a timestamp taken here, so its
                // format is up to the caller.
                string sql = @"
                    INSERT INTO MilevelComponentInfo (ProjectId, ComponentName, ComponentType, ComponentIndex, FilePath, CreatedTime)
                    VALUES (@ProjectId, @ComponentName, @ComponentType, @ComponentIndex, @FilePath, @CreatedTime);
                    SELECT last_insert_rowid();";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProjectId", projectId),
                    new SQLiteParameter("@ComponentName", componentName),
                    new SQLiteParameter("@ComponentType", componentType),
                    new SQLiteParameter("@ComponentIndex", componentIndex),
                    new SQLiteParameter("@FilePath", filePath),
                    new SQLiteParameter("@CreatedTime", createdTime)
                };

                DataTable result = ExecuteQuery(sql, parameters);
                return Convert.ToInt32(result.Rows[0][0]);
            }
            catch (Exception ex)
            {
                throw new Exception("插入理正组件信息失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取项目的所有理正组件信息
        /// </summary>
        public DataTable GetMilevelComponents(int projectId)
        {
            try
            {
                // Ordered by ComponentIndex, the 1-based order maintained by
                // UpdateMilevelComponentIndices.
                string sql = "SELECT * FROM MilevelComponentInfo WHERE ProjectId = @ProjectId ORDER BY ComponentIndex ASC";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProjectId", projectId)
                };
                
                DataTable result = ExecuteQuery(sql, parameters);
                
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("获取项目理正组件信息失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取理正组件的详细信息
        /// </summary>
        public DataTable GetMilevelComponentById(int componentId)
        {
            try
            {
                string sql = "SELECT * FROM MilevelComponentInfo WHERE ComponentId = @ComponentId";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ComponentId", componentId)
                };
                
                DataTable result = ExecuteQuery(sql, parameters);
                
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("获取理正组件详细信息失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 获取理正组件参数
        /// </summary>
        public Dictionary<string, string> GetMilevelComponentParams(int componentId)
        {
            try
            {
                string sql = "SELECT ParamKey, ParamValue FROM MilevelComponentParams WHERE ComponentId = @ComponentId";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ComponentId", componentId)
                };

                DataTable result = ExecuteQuery(sql, parameters);
                Dictionary<string, string> paramsDict = new Dictionary<string, string>();

                foreach (DataRow row in result.Rows)
                {
                    string key = row["ParamKey"].ToString();
                    string value = row["ParamValue"].ToString();
                    // There is no ORDER BY. If a component has duplicate keys, the indexer
                    // assignment keeps whichever row SQLite returns last;
                    // SaveMilevelComponentParams writes each key once per save.
                    paramsDict[key] = value;
                }

                return paramsDict;
            }
            catch (Exception)
            {
                // 静默处理获取理正组件参数失败的情况
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// 获取理正组件的下一个序号
        /// </summary>
        public int GetNextMilevelComponentIndex(int projectId)
        {
            try
            {
                // MAX over no rows is NULL, which gives 1. For example, indexes 1, 2 and 4 give 5,
                // so gaps are never reused.
                string sql = "SELECT MAX(ComponentIndex) as MaxIndex FROM MilevelComponentInfo WHERE ProjectId = @ProjectId";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProjectId", projectId)
                };
                
                DataTable result = ExecuteQuery(sql, parameters);
                if (result.Rows.Count > 0 && result.Rows[0]["MaxIndex"] != DBNull.Value)
                {
                    return Convert.ToInt32(result.Rows[0]["MaxIndex"]) + 1;
                }
                return 1; // 如果没有数据，从1开始
            }
            catch (Exception ex)
            {
                throw new Exception("获取下一个理正组件序号失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 批量更新理正组件序号
        /// </summary>
        public void UpdateMilevelComponentIndices(int projectId, List<int> componentIds)
        {
            // BeginTransaction runs without the reopen check the helpers do, so the connection
            // must already be open. Ids are renumbered 1..n in list order, as UpdateProfileIndices
            // does, but here all updates commit together or, on any failure, roll back together.
            // The failure is thrown with its message prefixed twice.
            try
            {
                // 开始事务
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        for (int i = 0; i < componentIds.Count; i++)
                        {
                            string sql = "UPDATE MilevelComponentInfo SET ComponentIndex = @ComponentIndex WHERE ComponentId = @ComponentId";
                            SQLiteParameter[] parameters = new SQLiteParameter[]
                            {
                                new SQLiteParameter("@ComponentIndex", i + 1),
                                new SQLiteParameter("@ComponentId", componentIds[i])
                            };
                            // With inTransaction set to true, the reopen check is skipped and the
                            // UPDATE joins the transaction begun above.
                            ExecuteNonQuery(sql, true, parameters);
                        }
                        
                        // 提交事务
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // 回滚事务
                        transaction.Rollback();
                        throw new Exception("批量更新理正组件序号失败: " + ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("批量更新理正组件序号失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 删除理正组件记录
        /// </summary>
        public void DeleteMilevelComponents(List<int> componentIds)
        {
            try
            {
                // 开始事务
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    // The ids are joined into the SQL text, so [3, 8, 11] becomes "IN (3,8,11)".
                    // Being ints, they add only digits, commas and minus signs to the statement.
                    try
                    {
                        // 构建批量删除参数
                        string idList = string.Join(",", componentIds);
                        
                        // 先删除参数记录
                        string deleteParamsSql = $"DELETE FROM MilevelComponentParams WHERE ComponentId IN ({idList})";
                        // Parameters go before their components, and both deletes share one
                        // transaction, so either both apply or neither does.
                        ExecuteNonQuery(deleteParamsSql, true);
                        
                        // 再删除组件记录
                        string deleteComponentsSql = $"DELETE FROM MilevelComponentInfo WHERE ComponentId IN ({idList})";
                        // Ids that match no component simply delete nothing and raise no error.
                        ExecuteNonQuery(deleteComponentsSql, true);
                        
                        // 提交事务
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // 回滚事务
                        transaction.Rollback();
                        throw new Exception("批量删除理正组件失败: " + ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("批量删除理正组件失败: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// 检查理正组件名称是否唯一
        /// </summary>
        public bool IsMilevelComponentNameUnique(int projectId, string componentName)
        {
            // Same single-row COUNT check as IsProfileNameUnique, scoped to components of one
            // project.
            string sql = "SELECT COUNT(*) FROM MilevelComponentInfo WHERE ProjectId = @ProjectId AND ComponentName = @ComponentName";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ProjectId", projectId),
                new SQLiteParameter("@ComponentName", componentName)
            };

            DataTable result = ExecuteQuery(sql, parameters);
            return result.Rows.Count <= 0 || Convert.ToInt32(result.Rows[0][0]) == 0;
        }
        #endregion

        #region 土层、放坡、支撑、加固相关方法

        /// <summary>
        /// 插入土层记录
        /// </summary>
        public int InsertSoilLayer(int profileId, string layerNo, string soilType, double soilThickness, double soilDensity, double soil_C, double soil_fai)
        {
            try
            {
                // Unlike InsertProfile, the INSERT and the id lookup are separate calls.
                // last_insert_rowid belongs to the connection, so the id is correct only while no
                // other insert runs on this connection between the two.
                string sql = @"
                    INSERT INTO SoilLayer (ProfileId, LayerNo, SoilType, SoilThickness, SoilDensity, Soil_C, Soil_fai, CreatedTime)
                    VALUES (@ProfileId, @LayerNo, @SoilType, @SoilThickness, @SoilDensity, @Soil_C, @Soil_fai, @CreatedTime);";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId),
                    new SQLiteParameter("@LayerNo", layerNo),
                    new SQLiteParameter("@SoilType", soilType),
                    new SQLiteParameter("@SoilThickness", soilThickness),
                    new SQLiteParameter("@SoilDensity", soilDensity),
                    new SQLiteParameter("@Soil_C", soil_C),
                    new SQLiteParameter("@Soil_fai", soil_fai),
                    new SQLiteParameter("@CreatedTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
                };

                ExecuteNonQuery(sql, parameters);

                // 使用 SQLite 支持的方式获取最后插入的ID
                string getLastIdSql = "SELECT last_insert_rowid();";
                DataTable result = ExecuteQuery(getLastIdSql);
                return Convert.ToInt32(result.Rows[0][0]);
            }
            catch (Exception)
            {
                // Rethrows unchanged. InsertSoilLayers relies on this to catch and skip a layer
                // that fails.
                throw;
            }
        }

        /// <summary>
        /// 批量插入土层记录
        /// </summary>
        public int InsertSoilLayers(int profileId, List<MyTool.sub_启明星信息导入.SoilLayer> soilLayers)
        {
            int insertedCount = 0;

            // Each layer is inserted and committed on its own, and a failure skips that layer
            // silently. The returned count of successes can therefore be smaller than
            // soilLayers.Count, and the layers that did succeed stay saved.
            foreach (var soilLayer in soilLayers)
            {
                try
                {
                    InsertSoilLayer(profileId, soilLayer.LayerNo, soilLayer.SoilType,
                        soilLayer.SoilThickness, soilLayer.SoilDensity,
                        soilLayer.Soil_C, soilLayer.Soil_fai);
                    insertedCount++;
                }
                catch (Exception)
                {
                    // 静默处理土层记录插入失败的情况
                }
            }

            return insertedCount;
        }

        /// <summary>
        /// 插入放坡记录
        /// </summary>
        public int InsertSlope(int profileId, double slopeHeight, double slopeWidth, double platformWidth)
        {
            try
            {
                string sql = @"
                    INSERT INTO SlopeInfo (ProfileId, SlopeHeight, SlopeWidth, PlatformWidth, CreatedTime)
                    VALUES (@ProfileId, @SlopeHeight, @SlopeWidth, @PlatformWidth, @CreatedTime);";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId),
                    new SQLiteParameter("@SlopeHeight", slopeHeight),
                    new SQLiteParameter("@SlopeWidth", slopeWidth),
                    new SQLiteParameter("@PlatformWidth", platformWidth),
                    new SQLiteParameter("@CreatedTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
                };

                ExecuteNonQuery(sql, parameters);

                // 使用 SQLite 支持的方式获取最后插入的ID
                string getLastIdSql = "SELECT last_insert_rowid();";
                DataTable result = ExecuteQuery(getLastIdSql);
                return Convert.ToInt32(result.Rows[0][0]);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 批量插入放坡记录
        /// </summary>
        public int InsertSlopes(int profileId, List<MyTool.sub_启明星信息导入.SlopeInfo> slopes)
        {
            int insertedCount = 0;

            // Same per-item pattern as InsertSoilLayers: failures are skipped, successes are
            // counted and stay committed.
            foreach (var slope in slopes)
            {
                try
                {
                    InsertSlope(profileId, slope.SlopeHeight, slope.SlopeWidth, slope.PlatformWidth);
                    insertedCount++;
                }
                catch (Exception)
                {
                    // 静默处理放坡记录插入失败的情况
                }
            }

            return insertedCount;
        }

        /// <summary>
        /// 插入支撑记录
        /// </summary>
        public int InsertSupporting(int profileId, double supportingDepth, double supportingElevation, string supportType = "混凝土")
        {
            try
            {
                // Without a supportType argument the row gets '混凝土', the same value as the column
                // default.
                string sql = @"
                    INSERT INTO SupportingInfo (ProfileId, SupportType, SupportingDepth, SupportingElevation, CreatedTime)
                    VALUES (@ProfileId, @SupportType, @SupportingDepth, @SupportingElevation, @CreatedTime);";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId),
                    new SQLiteParameter("@SupportType", supportType),
                    new SQLiteParameter("@SupportingDepth", supportingDepth),
                    new SQLiteParameter("@SupportingElevation", supportingElevation),
                    new SQLiteParameter("@CreatedTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
                };

                ExecuteNonQuery(sql, parameters);

                // 使用 SQLite 支持的方式获取最后插入的ID
                string getLastIdSql = "SELECT last_insert_rowid();";
                DataTable result = ExecuteQuery(getLastIdSql);
                return Convert.ToInt32(result.Rows[0][0]);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 插入混凝土支撑参数（参数化查询）
        /// </summary>
        public bool InsertConcreteSupportParams(int supportingId, double height, double width, string concreteGrade)
        {
            try
            {
                // SupportingId is the primary key, so a second insert for the same support fails.
                // The catch turns that, and any other error, into false.
                string sql = @"
                    INSERT INTO ConcreteSupportParams (SupportingId, Height, Width, ConcreteGrade)
                    VALUES (@SupportingId, @Height, @Width, @ConcreteGrade);";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@SupportingId", supportingId),
                    new SQLiteParameter("@Height", height),
                    new SQLiteParameter("@Width", width),
                    new SQLiteParameter("@ConcreteGrade", concreteGrade)
                };

                ExecuteNonQuery(sql, parameters);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 插入圆钢管支撑参数（参数化查询）
        /// </summary>
        public bool InsertCircularSteelSupportParams(int supportingId, double diameter, double wallThickness, int count = 1)
        {
            try
            {
                // Count defaults to 1 both in this signature and in the column definition.
                // Failures become false, as in InsertConcreteSupportParams.
                string sql = @"
                    INSERT INTO CircularSteelSupportParams (SupportingId, Diameter, WallThickness, Count)
                    VALUES (@SupportingId, @Diameter, @WallThickness, @Count);";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@SupportingId", supportingId),
                    new SQLiteParameter("@Diameter", diameter),
                    new SQLiteParameter("@WallThickness", wallThickness),
                    new SQLiteParameter("@Count", count)
                };

                ExecuteNonQuery(sql, parameters);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 批量插入支撑记录
        /// </summary>
        public List<int> InsertSupportings(int profileId, List<MyTool.sub_启明星信息导入.SupportingInfo> supportings)
        {
            List<int> insertedIds = new List<int>();

            // The returned ids follow input order, but failed items leave no entry. Index i of the
            // result therefore need not match index i of supportings, for example when the second
            // of three fails.
            foreach (var supporting in supportings)
            {
                try
                {
                    // A null SupportType on the imported object falls back to '混凝土'.
                    int id = InsertSupporting(profileId, supporting.SupportingDepth, supporting.SupportingElevation, supporting.SupportType ?? "混凝土");
                    insertedIds.Add(id);
                }
                catch (Exception)
                {
                    // 静默处理支撑记录插入失败的情况
                }
            }

            return insertedIds;
        }

        /// <summary>
        /// 插入加固记录
        /// </summary>
        public int InsertReinforcement(int profileId, double reinforcementDepth, double reinforcementThickness, double reinforcementWidth)
        {
            try
            {
                string sql = @"
                    INSERT INTO ReinforcementInfo (ProfileId, ReinforcementDepth, ReinforcementThickness, ReinforcementWidth, CreatedTime)
                    VALUES (@ProfileId, @ReinforcementDepth, @ReinforcementThickness, @ReinforcementWidth, @CreatedTime);";

                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId),
                    new SQLiteParameter("@ReinforcementDepth", reinforcementDepth),
                    new SQLiteParameter("@ReinforcementThickness", reinforcementThickness),
                    new SQLiteParameter("@ReinforcementWidth", reinforcementWidth),
                    new SQLiteParameter("@CreatedTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
                };

                ExecuteNonQuery(sql, parameters);

                // 使用 SQLite 支持的方式获取最后插入的ID
                string getLastIdSql = "SELECT last_insert_rowid();";
                DataTable result = ExecuteQuery(getLastIdSql);
                return Convert.ToInt32(result.Rows[0][0]);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 批量插入加固记录
        /// </summary>
        public int InsertReinforcements(int profileId, List<MyTool.sub_启明星信息导入.ReinforcementInfo> reinforcements)
        {
            int insertedCount = 0;

            // Same per-item pattern as the other batch inserts: failures are skipped silently and
            // only successes are counted.
            foreach (var reinforcement in reinforcements)
            {
                try
                {
                    InsertReinforcement(profileId, reinforcement.ReinforcementDepth,
                        reinforcement.ReinforcementThickness, reinforcement.ReinforcementWidth);
                    insertedCount++;
                }
                catch (Exception)
                {
                    // 静默处理加固记录插入失败的情况
                }
            }

            return insertedCount;
        }

        /// <summary>
        /// 根据剖面ID查询土层数据
        /// </summary>
        public DataTable GetSoilLayersByProfile(int profileId)
        {
            // LayerNo is TEXT, so ORDER BY sorts it as text: '10' comes before '2'.
            string sql = "SELECT * FROM SoilLayer WHERE ProfileId = @ProfileId ORDER BY LayerNo ASC";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ProfileId", profileId)
            };
            return ExecuteQuery(sql, parameters);
        }

        /// <summary>
        /// 根据剖面ID查询土层数据 (别名，保持接口兼容性)
        /// </summary>
        public DataTable GetSoilLayersByProfileId(int profileId)
        {
            // Returns exactly what GetSoilLayersByProfile returns.
            return GetSoilLayersByProfile(profileId);
        }

        /// <summary>
        /// 根据剖面ID删除土层数据
        /// </summary>
        public void DeleteSoilLayersByProfile(int profileId)
        {
            // Deletes only soil layers and returns no count; an id with no layers is not an error.
            string sql = "DELETE FROM SoilLayer WHERE ProfileId = @ProfileId";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@ProfileId", profileId)
            };
            ExecuteNonQuery(sql, parameters);
        }
        #endregion

        #region 管理相关方法

        /// <summary>
        /// 删除剖面及其土层、放坡数据
        /// </summary>
        public void DeleteProfile(int profileId)
        {
            // 确保连接已打开
            if (connection == null || connection.State != System.Data.ConnectionState.Open)
            {
                // Unlike the query helpers, this method does not reopen a closed connection; it
                // throws before making any change.
                throw new InvalidOperationException("数据库连接未打开");
            }
            
            SQLiteTransaction transaction = null;
            try
            {
                // 在事务中执行删除操作以提高性能
                transaction = connection.BeginTransaction();
                
                SQLiteParameter param = new SQLiteParameter("@ProfileId", profileId);
                
                // 按依赖顺序删除：先删除依赖表，再删除主表
                string deleteSoilLayersSql = "DELETE FROM SoilLayer WHERE ProfileId = @ProfileId";
                // The transaction covers SoilLayer, SlopeInfo and the profile row. Support,
                // support-parameter, reinforcement and wall-parameter rows are not among these
                // deletes, whereas DeleteProfiles removes them too.
                ExecuteNonQuery(deleteSoilLayersSql, true, param);
                
                string deleteSlopeInfoSql = "DELETE FROM SlopeInfo WHERE ProfileId = @ProfileId";
                ExecuteNonQuery(deleteSlopeInfoSql, true, param);
                
                // 最后删除主表记录
                string deleteProfileSql = "DELETE FROM ProfileInfo WHERE ProfileId = @ProfileId";
                ExecuteNonQuery(deleteProfileSql, true, param);
                
                // 提交事务
                transaction.Commit();
            }
            catch (Exception)
            {
                // 回滚事务
                if (transaction != null)
                {
                    // After the rollback, the original exception is rethrown unchanged, and the
                    // finally block disposes the transaction either way.
                    transaction.Rollback();
                }
                // 重新抛出异常
                throw;
            }
            finally
            {
                // 释放事务资源
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }
        
        /// <summary>
        /// 保存理正组件参数
        /// </summary>
        /// <param name="componentId">组件ID</param>
        /// <param name="parameters">参数字典</param>
        /// <returns>成功保存的参数数量</returns>
        public int SaveMilevelComponentParams(int componentId, Dictionary<string, string> parameters)
        {
            // An empty or null dictionary returns 0 without touching the database, so it does not
            // clear the component's existing parameters.
            if (parameters == null || parameters.Count == 0)
            {
                return 0;
            }
            
            SQLiteTransaction transaction = null;
            int savedCount = 0;
            
            try
            {
                // 确保连接已打开
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Open();
                }
                
                // 在事务中执行保存操作
                transaction = connection.BeginTransaction();
                
                // 先删除该组件的旧参数数据
                string deleteSql = "DELETE FROM MilevelComponentParams WHERE ComponentId = @ComponentId";
                SQLiteParameter deleteParam = new SQLiteParameter("@ComponentId", componentId);
                // Deleting every existing row for the component before inserting makes the save a
                // full replacement: any key not in the new dictionary is gone afterwards.
                ExecuteNonQuery(deleteSql, true, deleteParam);
                
                // 插入新的参数记录
                string sql = @"
                    INSERT INTO MilevelComponentParams (ComponentId, ParamKey, ParamValue, CreatedTime, ModifiedTime)
                    VALUES (@ComponentId, @ParamKey, @ParamValue, @CreatedTime, @ModifiedTime)";
                
                // One timestamp is used for every row, and CreatedTime equals ModifiedTime,
                // because every row is newly inserted even when its key existed before.
                string createdTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                
                foreach (var param in parameters)
                {
                    try
                    {
                        SQLiteParameter[] sqlParams = new SQLiteParameter[]
                        {
                            new SQLiteParameter("@ComponentId", componentId),
                            new SQLiteParameter("@ParamKey", param.Key),
                            new SQLiteParameter("@ParamValue", param.Value ?? string.Empty),
                            new SQLiteParameter("@CreatedTime", createdTime),
                            new SQLiteParameter("@ModifiedTime", createdTime)
                        };
                        
                        // A failing key is swallowed and not counted, yet the transaction still
                        // commits the rest. For example, five keys with one failing insert commit
                        // four rows and return 4. A null value is stored as an empty string.
                        ExecuteNonQuery(sql, true, sqlParams);
                        savedCount++;
                    }
                    catch (Exception)
                    {
                        // 静默处理理正组件参数插入失败的情况
                        // 继续处理其他参数而不中断整个过程
                    }
                }
                
                // 提交事务
                transaction.Commit();
                
                return savedCount;
            }
            catch (Exception ex)
            {
                // 回滚事务
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                // Failures outside the per-key loop, in the delete, begin or commit, roll back, so
                // the previously stored parameters remain.
                throw new Exception($"保存理正组件参数失败: {ex.Message}", ex);
            }
            finally
            {
                // 释放事务资源
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }
        /// <summary>
        /// 批量删除多个剖面及其关联的所有数据
        /// </summary>
        /// <param name="profileIds">要删除的剖面ID列表</param>
        public void DeleteProfiles(List<int> profileIds)
        {
            // 确保连接已打开
            if (connection == null || connection.State != System.Data.ConnectionState.Open)
            {
                // As in DeleteProfile, a closed connection is rejected before any change is made.
                throw new InvalidOperationException("数据库连接未打开");
            }
            
            SQLiteTransaction transaction = null;
            try
            {
                // 在事务中执行删除操作以提高性能和数据一致性
                transaction = connection.BeginTransaction();
                
                // All profiles share one transaction, so a failure on any of them rolls back every
                // profile's deletes. A null profileIds throws inside the try, which rolls back and
                // rethrows.
                foreach (int profileId in profileIds)
                {
                    SQLiteParameter param = new SQLiteParameter("@ProfileId", profileId);
                    
                    // 按依赖顺序删除：先删除依赖表，再删除主表
                    // 删除土层记录
                    string deleteSoilLayersSql = "DELETE FROM SoilLayer WHERE ProfileId = @ProfileId";
                    ExecuteNonQuery(deleteSoilLayersSql, true, param);
                    
                    // 删除放坡记录
                    string deleteSlopeInfoSql = "DELETE FROM SlopeInfo WHERE ProfileId = @ProfileId";
                    ExecuteNonQuery(deleteSlopeInfoSql, true, param);
                    
                    // 删除支撑相关表的记录
                    // 先获取该剖面的所有支撑ID
                    string getSupportingIdsSql = "SELECT SupportingId FROM SupportingInfo WHERE ProfileId = @ProfileId";
                    // Support ids are read first because ConcreteSupportParams and
                    // CircularSteelSupportParams carry no ProfileId. Once the SupportingInfo rows
                    // are gone, these ids could no longer be found.
                    DataTable supportingIds = ExecuteQuery(getSupportingIdsSql, param);
                    
                    // 删除混凝土及圆钢管支撑参数
                    foreach (DataRow row in supportingIds.Rows)
                    {
                        int supportingId = Convert.ToInt32(row["SupportingId"]);
                        SQLiteParameter supportingParam = new SQLiteParameter("@SupportingId", supportingId);
                        
                        string deleteConcreteParamsSql = "DELETE FROM ConcreteSupportParams WHERE SupportingId = @SupportingId";
                        ExecuteNonQuery(deleteConcreteParamsSql, true, supportingParam);
                        
                        string deleteCircularParamsSql = "DELETE FROM CircularSteelSupportParams WHERE SupportingId = @SupportingId";
                        ExecuteNonQuery(deleteCircularParamsSql, true, supportingParam);
                    }
                    
                    // Support rows are deleted only after their parameter rows.
                    string deleteSupportingInfoSql = "DELETE FROM SupportingInfo WHERE ProfileId = @ProfileId";
                    ExecuteNonQuery(deleteSupportingInfoSql, true, param);
                    
                    // 删除加固记录
                    string deleteReinforcementInfoSql = "DELETE FROM ReinforcementInfo WHERE ProfileId = @ProfileId";
                    ExecuteNonQuery(deleteReinforcementInfoSql, true, param);
                    
                    // 删除挡墙参数
                    string deleteWallParametersSql = "DELETE FROM WallParameters WHERE ProfileId = @ProfileId";
                    // Wall parameters are removed here too, so no WallParameters rows remain for a
                    // deleted profile.
                    ExecuteNonQuery(deleteWallParametersSql, true, param);
                    
                    // 最后删除剖面记录
                    string deleteProfileSql = "DELETE FROM ProfileInfo WHERE ProfileId = @ProfileId";
                    // The profile row goes last, after every table keyed on its ProfileId has been
                    // cleared.
                    ExecuteNonQuery(deleteProfileSql, true, param);
                }
                
                // 提交事务
                transaction.Commit();
            }
            catch (Exception)
            {
                // 回滚事务
                if (transaction != null)
                {
                    // After the rollback, the original exception is rethrown without wrapping.
                    transaction.Rollback();
                }
                // 重新抛出异常
                throw;
            }
            finally
            {
                // 释放事务资源
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// 保存挡墙参数
        /// </summary>
        /// <param name="profileId">剖面ID</param>
        /// <param name="parameters">参数字典</param>
        /// <returns>成功保存的参数数量</returns>
        public int SaveWallParameters(int profileId, Dictionary<string, string> parameters)
        {
            // Uses the same replace-all pattern as SaveMilevelComponentParams, keyed by ProfileId.
            // Empty input leaves stored values untouched. Otherwise all of the profile's rows are
            // deleted first, failing keys are skipped, and the rest commit.
            if (parameters == null || parameters.Count == 0)
            {
                return 0;
            }
            
            SQLiteTransaction transaction = null;
            int savedCount = 0;
            
            try
            {
                // 确保连接已打开
                if (connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Open();
                }
                
                // 在事务中执行保存操作
                transaction = connection.BeginTransaction();
                
                // 先删除该剖面的旧参数数据
                string deleteSql = "DELETE FROM WallParameters WHERE ProfileId = @ProfileId";
                SQLiteParameter deleteParam = new SQLiteParameter("@ProfileId", profileId);
                // Clearing the profile's rows first keeps each key to at most one row per profile,
                // since the dictionary cannot repeat a key.
                ExecuteNonQuery(deleteSql, true, deleteParam);
                
                // 插入新的参数记录
                string sql = @"
                    INSERT INTO WallParameters (ProfileId, ParamKey, ParamValue, CreatedTime, ModifiedTime)
                    VALUES (@ProfileId, @ParamKey, @ParamValue, @CreatedTime, @ModifiedTime)";
                
                string createdTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                
                foreach (var param in parameters)
                {
                    try
                    {
                        SQLiteParameter[] sqlParams = new SQLiteParameter[]
                        {
                            new SQLiteParameter("@ProfileId", profileId),
                            new SQLiteParameter("@ParamKey", param.Key),
                            new SQLiteParameter("@ParamValue", param.Value ?? string.Empty),
                            new SQLiteParameter("@CreatedTime", createdTime),
                            new SQLiteParameter("@ModifiedTime", createdTime)
                        };
                        
                        ExecuteNonQuery(sql, true, sqlParams);
                        savedCount++;
                    }
                    catch (Exception)
                    {
                        // 静默处理挡墙参数插入失败的情况
                        // 继续处理其他参数而不中断整个过程
                    }
                }
                
                // 提交事务
                transaction.Commit();
                
                return savedCount;
            }
            catch (Exception ex)
            {
                // 回滚事务
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                throw new Exception($"保存挡墙参数失败: {ex.Message}", ex);
            }
            finally
            {
                // 释放事务资源
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }
        
        /// <summary>
        /// 获取剖面的挡墙参数
        /// </summary>
        public Dictionary<string, string> GetWallParameters(int profileId)
        {
            try
            {
                string sql = "SELECT ParamKey, ParamValue FROM WallParameters WHERE ProfileId = @ProfileId";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };
                
                DataTable result = ExecuteQuery(sql, parameters);
                Dictionary<string, string> paramsDict = new Dictionary<string, string>();
                
                foreach (DataRow row in result.Rows)
                {
                    string key = row["ParamKey"].ToString();
                    string value = row["ParamValue"].ToString();
                    // Duplicate keys, if present, resolve to whichever row comes last, as there is
                    // no ORDER BY.
                    paramsDict[key] = value;
                }
                
                // 统一单位为米
                MyTool.Utils.UnitStandard.StandardizeParametersToMeters(paramsDict);
                
                // The returned dictionary has been passed through
                // UnitStandard.StandardizeParametersToMeters just above and reflects any changes
                // that call makes. GetWallParameterObjects skips that call and returns ParamValue
                // exactly as stored. Unlike GetMilevelComponentParams, errors here are thrown
                // rather than turned into an empty result.
                return paramsDict;
            }
            catch (Exception ex)
            {
                throw new Exception($"获取挡墙参数失败: {ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// 删除指定剖面的挡墙参数
        /// </summary>
        public int DeleteWallParameters(int profileId)
        {
            try
            {
                string sql = "DELETE FROM WallParameters WHERE ProfileId = @ProfileId";
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };
                // Returns the number of rows deleted, which is 0 for a profile with no parameters.
                return ExecuteNonQuery(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception($"删除挡墙参数失败: {ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// 获取挡墙参数的完整记录（包括ID和时间）
        /// </summary>
        public List<sub_启明星信息导入.WallParameter> GetWallParameterObjects(int profileId)
        {
            try
            {
                string sql = @"
                    SELECT ParameterId, ProfileId, ParamKey, ParamValue, CreatedTime, ModifiedTime 
                    FROM WallParameters 
                    WHERE ProfileId = @ProfileId";
                    
                SQLiteParameter[] parameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@ProfileId", profileId)
                };
                
                DataTable result = ExecuteQuery(sql, parameters);
                List<sub_启明星信息导入.WallParameter> parameterList = new List<sub_启明星信息导入.WallParameter>();
                
                foreach (DataRow row in result.Rows)
                {
                    // DateTime.Parse reads the 'yyyy-MM-dd HH:mm:ss' text that SaveWallParameters
                    // writes. A value that does not parse throws, and the catch below wraps it,
                    // failing the whole list rather than one entry.
                    sub_启明星信息导入.WallParameter param = new sub_启明星信息导入.WallParameter
                    {
                        ParameterId = Convert.ToInt32(row["ParameterId"]),
                        ProfileId = Convert.ToInt32(row["ProfileId"]),
                        ParamKey = row["ParamKey"].ToString(),
                        ParamValue = row["ParamValue"].ToString(),
                        CreatedTime = DateTime.Parse(row["CreatedTime"].ToString()),
                        ModifiedTime = DateTime.Parse(row["ModifiedTime"].ToString())
                    };
                    parameterList.Add(param);
                }
                
                return parameterList;
            }
            catch (Exception ex)
            {
                throw new Exception($"获取挡墙参数对象失败: {ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// 批量保存多个剖面的挡墙参数
        /// </summary>
        public int SaveWallParametersBatch(Dictionary<int, Dictionary<string, string>> profileParameters)
        {
            if (profileParameters == null || profileParameters.Count == 0)
            {
                return 0;
            }
            
            int totalSavedCount = 0;
            
            // Each profile is saved through SaveWallParameters with its own transaction. A failing
            // profile is rolled back alone and contributes 0, while the others stay saved. For
            // example, profiles with 4 keys, an empty dictionary, and 3 keys whose save throws
            // return 4.
            foreach (var profileEntry in profileParameters)
            {
                try
                {
                    int profileId = profileEntry.Key;
                    Dictionary<string, string> parameters = profileEntry.Value;
                    
                    int savedCount = SaveWallParameters(profileId, parameters);
                    totalSavedCount += savedCount;
                }
                catch (Exception)
                {
                    // 静默处理剖面挡墙参数保存失败的情况
                    // 继续处理其他剖面而不中断整个过程
                }
            }
            
            return totalSavedCount;
        }

        /// <summary>
        /// 获取钢板桩类型列表（去重）
        /// </summary>
        public List<string> GetDistinctPileTypes()
        {
            try
            {
                // DISTINCT is applied in SQL and blank or whitespace-only values are then dropped
                // in C#. Only rows whose ParamKey equals the fixed key exactly are read, sorted by
                // SQLite's binary text comparison, and any error gives an empty list.
                string sql = @"
                    SELECT DISTINCT ParamValue 
                    FROM WallParameters 
                    WHERE ParamKey = '钢板桩' 
                    ORDER BY ParamValue";
                DataTable result = ExecuteQuery(sql);
                
                List<string> pileTypes = new List<string>();
                foreach (DataRow row in result.Rows)
                {
                    string paramValue = row["ParamValue"].ToString();
                    if (!string.IsNullOrWhiteSpace(paramValue))
                    {
                        pileTypes.Add(paramValue);
                    }
                }
                
                return pileTypes;
            }
            catch (Exception)
            {
                // 静默处理获取钢板桩类型失败的情况
                return new List<string>();
            }
        }

        /// <summary>
        /// 获取钢板桩类型列表
        /// </summary>
        public List<string> GetSteelSheetPileTypes()
        {
            try
            {
                // Same query as GetDistinctPileTypes, written with a table alias, so both methods
                // return the same list.
                string sql = @"
                    SELECT DISTINCT wp.ParamValue 
                    FROM WallParameters wp
                    WHERE wp.ParamKey = '钢板桩' 
                    ORDER BY wp.ParamValue";
                DataTable result = ExecuteQuery(sql);
                
                List<string> pileTypes = new List<string>();
                foreach (DataRow row in result.Rows)
                {
                    string paramValue = row["ParamValue"].ToString();
                    if (!string.IsNullOrWhiteSpace(paramValue))
                    {
                        pileTypes.Add(paramValue);
                    }
                }
                
                return pileTypes;
            }
            catch (Exception)
            {
                // 静默处理获取钢板桩类型失败的情况
                return new List<string>();
            }
        }

        #endregion
    }
}
