/*
 * Numeric codes shared with the game server: sub-events travel under Photon event SubEvent with
 * the code in parameter 0, and operations carry their code in parameter 0 with arguments in keys 1
 * onward. ServerEvents parses these enums by name or number and prints them by name. Some members
 * are aliases with the same value, and for such a value Enum.ToString may return either name.
 */
namespace Hope.Common.Code
{
    /// <summary>
    /// The game server's sub-events: one Photon event (EventCode.SubEvent) whose parameter 0 holds the code.
    /// Their values differ from AttackSubEventCode's, which travel the same way.
    /// </summary>
    public enum SubEventCode : short
    {
        /// <summary>
        /// Sub-event codes run from 1000 to 1059.
        /// </summary>
        TapOpenMoment = 1000,
        TapOpenScene = 1001,
        TapOpenReview = 1002,
        TapLogin = 1003,
        TapBind = 1004,
        TapCloseMoment = 1005,
        RecentAchievements = 1006,
        AchievementDelete = 1007,
        AchievementAdded = 1008,
        AchievementScore = 1009,
        RankLeaguePartakeList = 1010,
        Welfare_GrowthFund_All = 1011,
        /// <summary>
        /// Alias of Welfare_GrowthFund_All (1011); both names parse to the same code.
        /// </summary>
        福利_成长基金_全部信息 = Welfare_GrowthFund_All,
        充值_发送累充列表 = 1012,
        充值_基础数据 = 1013,
        福利_月卡状态 = 1014,
        购买商品里程碑_商品下单 = 1015,
        里程碑_打开充值界面 = 1016,
        货币_变动 = 1017,
        商店_选中目标道具 = 1018,
        静态货币商店打开 = 1019,
        静态货币商店_获取列表V2 = 1020,
        静态货币商店_物品更新 = 1021,
        刷新长安 = 1022,
        帮派集结详情_刷新 = 1023,
        帮派集结详情_取消集结 = 1024,
        我的部队_全量刷新 = 1025,
        我的部队_删除 = 1026,
        我的部队_更新 = 1027,
        我的部队_添加 = 1028,
        战报列表 = 1029,
        添加战报 = 1030,
        /// <summary>
        /// Alias of 添加战报 (1030).
        /// </summary>
        皇城争夺_战报添加 = 添加战报,
        皇城争夺战_可用武将列表 = 1031,
        皇城争夺战_队伍详情 = 1032,
        进攻_等待中_全量刷新 = 1033,
        进攻_等待中_删除 = 1034,
        进攻_等待中_更新 = 1035,
        进攻_等待中_添加 = 1036,
        进攻_行军中_全量刷新 = 1037,
        进攻_行军中_删除 = 1038,
        进攻_行军中_更新 = 1039,
        进攻_行军中_添加 = 1040,
        进攻_进攻中_全量刷新 = 1041,
        进攻_进攻中_删除 = 1042,
        进攻_进攻中_更新 = 1043,
        进攻_进攻中_添加 = 1044,
        防守列表_全量刷新 = 1045,
        防守列表_删除 = 1046,
        防守列表_更新 = 1047,
        防守列表_添加 = 1048,
        集结行军目的地_删除 = 1049,
        集结行军目的地_添加 = 1050,
        集结行军队列_删除 = 1051,
        集结行军队列_添加 = 1052,
        ListSellerOnSaleItems = 1053,
        ReSellToMarket = 1054,
        RetrieveFromMarket = 1055,
        玩家信息 = 1056,
        战斗_开始 = 1057,
        战斗_结束 = 1058,
        战斗_输入阶段 = 1059,
    }

    /// <summary>The city battle's sub-events, sent as SubEventCode values.</summary>
    public enum AttackSubEventCode : short
    {
        /// <summary>
        /// Starts at 2000, above SubEventCode's range, so after ServerEvents.Push casts it to
        /// SubEventCode it does not collide with any SubEventCode value.
        /// </summary>
        我的武将 = 2000,
        我的武将_更新 = 2001,
        进攻列表 = 2002,
        进攻列表_删除 = 2003,
        进攻列表_更新 = 2004,
        进攻列表_添加 = 2005,
        城池详情 = 2006,
        城池战报 = 2007,
    }

    /// <summary>The operations the client sends: parameter 0 holds the code, 1..n the arguments.</summary>
    public enum OperationEventCode : short
    {
        RecentAchievements = 1000,
        AchievementCheck = 1001,
        AchievementReceive = 1002,
        ChallengeLeaguePlayer = 1003,
        GetActorChallengeLeagueInfoList = 1004,
        GetActorChallengePlayerInfo = 1005,
        TapSdk = 1006,
        Welfare_Fund_List = 1007,
        /// <summary>
        /// The Chinese members here and below are aliases of the English ones, e.g. 福利_成长基金_打开面板
        /// equals Welfare_Fund_List (1007).
        /// </summary>
        福利_成长基金_打开面板 = Welfare_Fund_List,
        Welfare_Fund_Buy = 1008,
        福利_成长基金_购买 = Welfare_Fund_Buy,
        Welfare_Fund_Receive = 1009,
        福利_成长基金_一键领取盈利 = Welfare_Fund_Receive,
        充值_基础数据 = 1010,
        充值_打开累积充值面板 = 1011,
        充值_领取累积充值奖励 = 1012,
        福利_月卡激活领取 = 1013,
        福利_杀价基础信息 = 1014,
        福利_购买月卡 = 1015,
        购买商品和钻石_新 = 1016,
        里程碑_打开充值界面 = 1017,
        里程碑_首次充值_信息 = 1018,
        货币_获取数据 = 1019,
        商店_购买道具 = 1020,
        静态货币商店_获取列表V2 = 1021,
        刷新长安信息 = 1022,
        离开分区 = 1023,
        创建皇城争霸_集结 = 1024,
        加入皇城争霸_集结 = 1025,
        加速皇城争霸 = 1026,
        加速皇城争霸_集结请求 = 1027,
        取消皇城争霸_集结请求 = 1028,
        召回皇城争霸 = 1029,
        开始皇城争霸 = 1030,
        打开集结详情皇城争霸 = 1031,
        派遣武将_请求_全部可用武将_皇城争霸 = 1032,
        请求我的部队皇城争霸 = 1033,
        请求战报列表皇城争霸 = 1034,
        查看战报皇城争奇 = 1035,
        /// <summary>
        /// Alias of 查看战报皇城争奇 (1035).
        /// </summary>
        皇城争夺_战报 = 查看战报皇城争奇,
        攻城战_加速 = 1036,
        攻城战_城池战报 = 1037,
        攻城战_城池详情 = 1038,
        攻城战_我的武将 = 1039,
        攻城战_撤回军队 = 1040,
        攻城战_派遣军队 = 1041,
        攻城战_进攻列表 = 1042,
        ListSellerOnSaleItems = 1043,
        ReSellToMarket = 1044,
        RetrieveFromMarket = 1045,
        战斗_指令 = 1046,
    }

    /// <summary>The map's operations, sent as OperationEventCode values.</summary>
    public enum AreaEventCode : short
    {
        /// <summary>
        /// 2000 lies outside OperationEventCode's 1000 to 1046, so PrintOperations finds it
        /// undefined and prints it as this enum.
        /// </summary>
        切换至指定观察地点 = 2000,
    }

    /// <summary>Photon event codes, and the Photon operation code every OperationEventCode travels under.</summary>
    public enum EventCode : byte
    {
        /// <summary>
        /// ServerEvents.Push sends every non-EventCode event under SubEvent (1).
        /// </summary>
        SubEvent = 1,
        CurrencyUpdated = 2,
        Operation = 3,
    }

    /// <summary>
    /// The byte enums from here on count up from 0 in declaration order, and a typed string such as
    /// CityStatus:交战 parses them by name.
    /// </summary>
    public enum CityAnimalStatus : byte
    {
        城内,
        圆通中,
        派驻中,
        在路上,
        往回走,
        驻留城池,
        出征,
        撤兵,
    }

    public enum CityStatus : byte
    {
        正常,
        交战,
    }

    public enum KingBattleStatus : byte
    {
        集结中,
        行军中,
        返回中,
    }

    public enum CurrencyTypeCode : byte
    {
        元宝,
        银两,
        体力,
        帮会贡献,
        阵营战积分,
        荣誉勋章,
    }

    public enum ShopQuotaType : byte
    {
        None,
        Daily,
        Weekly,
        Forever,
    }

    public enum InputStageTypeCode : byte
    {
        无,
        角色手动阶段,
        武将手动阶段,
    }

    public enum TotalPayItemStatus : byte
    {
        未达成,
        可领取,
        已领取,
    }

    public enum AchievementType : byte
    {
        等级,
        战力,
        竞技,
        收集,
    }

    /// <summary>The ladder's sections, by section id.</summary>
    public enum SectionEnum : byte
    {
        /// <summary>
        /// Values 0 to 4 in declaration order, used as section ids.
        /// </summary>
        青铜,
        白银,
        黄金,
        钻石,
        王者,
    }
}
