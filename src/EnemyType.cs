/// <summary>
/// Numbers enemy kinds with explicit values, so reordering entries never changes them. Values form
/// blocks by leading digit: three-digit runs from 101 to 501, four-digit ...Leader entries from
/// 1001 to 4002, and five-digit entries from 10001 to 50001. Each ...Leader entry's thousands digit
/// matches its base entry's hundreds digit, for example LitchiLeader 2001 against Litchi 204. No
/// value repeats, but the blocks leave gaps, and casting an integer from a gap yields an unnamed
/// EnemyType rather than an error.
/// </summary>
public enum EnemyType
{
    Pear_Yellow   = 101,
    Pear_Green    = 102,
    Whatmelon     = 103,
    Whatmelon_Melee = 104,
    Ahpple        = 105,
    CherryTomato  = 106,
    BlueBerry     = 107,
    GrapeDog      = 108,
    MelonMinion   = 109,
    Seedboy       = 110,

    Avocado         = 201,
    Cantaloupe      = 202,
    DragonFruit     = 203,
    Litchi          = 204,
    MangoShark      = 205,
    Papaya          = 206,
    Pineapple       = 207,
    LemonBoy = 208,
    DragonFruitKid = 209,
    LittleCactus = 210,

    Parfait                 = 301,
    StarFruit               = 302,
    TinyStarFruit           = 303,
    Pomelo                  = 304,
    Strawberry              = 305,
    TinySnowman             = 306,
    Raspberry               = 307,
    Sugarapple              = 308,
    GrapeFruit              = 309,
    TinyStarFruitLeaderMinion = 310,
    BlackCurrant            = 311,
    BigSnowMan              = 312,
    DurianBomber            = 313,
    DurianBeetle            = 314,

    NucleusBat    = 401,
    UndeadApple   = 402,
    UndeadPear    = 403,
    OrangeGanster = 404,
    OrangeBrother = 405,
    PeachMinister = 406,
    Pomegranate   = 407,
    TinySpider    = 408,
    Cherry        = 501,

    GrapeDogLeader  = 1001,
    AhppleLeader    = 1002,
    CherryTomatoLeader = 1003,

    LitchiLeader     = 2001,
    DragonFruitLeader = 2002,

    StarFruitLeader  = 3001,
    SugarappleLeader = 3002,

    PomegranateLeader  = 4001,
    PeachMinisterLeader = 4002,

    Towser      = 10001,
    PearGod     = 10002,
    TreeMom     = 10003,
    AngryCactus = 20001,
    DrameLin    = 20002,
    Cakebase    = 30001,
    DurianKing  = 30002,
    BBSpider    = 40001,
    BananaGhost = 40002,
    HydraViper  = 50001,
}
