using UnityEngine;

public class Constants
{
	//---------------------------------------------------------------------
	// versions
	//---------------------------------------------------------------------
	public const string VersionInfo 					= "1.5.2";

	//---------------------------------------------------------------------
	// pref keys
	//---------------------------------------------------------------------
	public const string Keyfile = "d_0";
	public const string ClientId = "d_1";
	public const string LocalBattleData = "d_2";
	public const string ChessmanVersionData = "d_3";
	public const string StringData = "d_4";
	public const string SmeltData = "d_5";
	public const string BoxFavorData = "d_6";
	public const string AssetBundleInfo = "d_7";
	public const string EnchantmentVersionData = "d_8";

	//none-encrypted server EULA path
	public const string EULAPath = "EULA/eula {region}";

	public const string SupportEmail = "support@mail.example";

	//asset path
	public const string ExpDataPath = "Data/exp";
	
	public const string prefPlayerName 				= "player name";
	public const string prefDisplayId 				= "display id";
	public const string prefGameSpeed 				= "game speed";
	public const string prefPassWarning 			= "warn pass";
	public const string prefPreviousVersion 		= "previous version";
	public const string prefHasShownPuzzleTip 		= "has shown puzzle tip";
	public const string prefHasShownTrainingTip 	= "has shown training tip";
	public const string prefHasFreeRechargeTip 		= "has free recharge tip";
	public const string prefHasPokeTip 				= "has poke tip";
	public const string prefBoxSorting 				= "sort box";
	public const string prefEditSorting 			= "sort edit";
	public const string prefSmeltSorting 			= "sort smelt";
	public const string prefSpecialSmeltSorting		= "sort special smelt";
	public const string prefSellSorting 			= "sort sell";
	public const string prefFriendSorting 			= "sort friend";
	public const string prefCompanionSorting 		= "sort companion";
	public const string prefEnableMusic 			= "enable music";
	public const string prefTeamRemind 				= "enable team remind";
	public const string prefRedrawRemind 			= "enable redraw remind";
	public const string prefFirstTimeBattle 		= "first time battle";
	public const string prefCastleInfoTip 			= "enable castle info tip";
	public const string prefNeedCheckAssetBundle 	= "need to check asset bundle";

	//EULA data
	public const string EULARegion 						= "zhTW";

#if UNITY_EDITOR
	public const string ServerURL						= "https://uat-server.example/";
#else
	public const string ServerURL						= "https://api-server.example/";
#endif

	//referral url
	public const string APPStoreURL						= "https://itunes.apple.com/tw/app/apple-store/idYOUR_APP_ID?mt=8";
	public const string GooglePlayURL					= "https://play.google.com/store/apps/details?id=com.example.dungeonclash";

	//---------------------------------------------------------------------
	// paths
	//---------------------------------------------------------------------
	public const string ClipPanelAtlasPath 			= "Atlas/Clip/clip atlas";
	public const string CommonAtlasPath 			= "Atlas/Common/common atlas";
	public const string ComponentIconAtlasPath 		= "Atlas/ComponentIcon/component atlas";
	public const string LobbyAtlasPath 				= "Atlas/Lobby/lobby atlas";
	public const string LobbyAtlas3Path 			= "Atlas/Lobby/lobby atlas 3";
	public const string DetailAtlasPath 			= "Atlas/Detail/detail atlas";
	public const string UltimatePath				= "skill animation {0}";
	public const string PokeAtlasPath 				= "Atlas/Poke/{0}/poke atlas";
	public const string ChessmanNumberFontPath 		= "Atlas/Common/chessman number font";
	public const string L10nFontPath 				= "L10n/Common/l10n font";
	public const string L10nFont48Path 				= "L10n/Common/l10n font 48";
	public const string L10nFontUnicode24Path 		= "L10n/Common/l10n font unicode 24";
	public const string TrueTypePath				= "L10n/Common/tt LiHei Pro 30";
	
	public const string AnimationPath				= "Animations/{animation}";
	public const string ChessmanPath 				= "Chessman";
	public const string DisplayChessmanPath			= "Display Chessman";
	public const string EnchantmentPath				= "Enchantment";
	
	//---------------------------------------------------------------------
	//ASSET BUNDLE
	//---------------------------------------------------------------------
	public const string BundleAvatarFolder			= "a";
	public const string BundleChessmanFolder		= "c";
	public const string BundleUltimateFolder		= "u";
	
	//---------------------------------------------------------------------
	// DEPTH
	//---------------------------------------------------------------------
	public const int DCClipPanelDepth 				= 5;				// wait until changing DCClipPanel
	public const int PassButtonDepth				= -20;				// to avoid the conflict with DCPageBase.transitionBox
	public const int PassButtonFocusDepth			= 30;

	public const int OtherButtonDepth				= 20;

	public const int SkillDialogDepth				= 50;
	public const int SkillBackgroundDepth			= 51;
	public const int SkillIconDepth					= 52;
	public const int SkillSPIconDepth				= 53;
	public const int SkillSPLabelDepth				= 54;
	public const int SkillBorderDepth				= 55;

	public const int EnchantmentBaseDepth			= 20;

	public const int Chessman3BackgroundDepth 		= 0;
	public const int Chessman3SpriteDepth 			= 1;
	public const int Chessman3SpriteOverlayDepth 	= 2;
	public const int Chessman3EffectDepth 			= 3;
	public const int Chessman3BorderDepth			= 4;
	public const int Chessman3IconDepth				= 5;
	public const int Chessman3LabelDepth			= 6;
	public const int Chessman3MaskDepth				= 7;
	
	public const int ChessmanBackgroundDepth 		= 10;
	public const int ChessmanSpriteDepth 			= 11;
	public const int ChessmanSpriteOverlayDepth 	= 12;
	public const int ChessmanEffectDepth 			= 13;
	public const int ChessmanBorderDepth			= 14;
	public const int ChessmanIconDepth				= 15;
	public const int ChessmanLabelDepth				= 16;
	public const int ChessmanMaskDepth				= 17;
	
	public const int ChessmanMovingBackgroundDepth	= 20;
	public const int ChessmanMovingSpriteDepth		= 21;
	public const int ChessmanMovingSpriteOverlayDepth = 22;
	public const int ChessmanMovingEffectDepth		= 23;
	public const int ChessmanMovingBorderDepth		= 24;
	public const int ChessmanMovingIconDepth		= 25;
	public const int ChessmanMovingLabelDepth		= 26;
	public const int ChessmanMovingMaskDepth		= 27;
	
	public const int ChessmanAttackBackgroundDepth  = 30;
	public const int ChessmanAttackSpriteDepth		= 31;
	public const int ChessmanAttackSpriteOverlayDepth = 32;
	public const int ChessmanAttackEffectDepth		= 33;
	public const int ChessmanAttackBorderDepth		= 34;
	public const int ChessmanAttackIconDepth		= 35;
	public const int ChessmanAttackLabelDepth		= 36;
	public const int ChessmanAttackMaskDepth		= 37;

	public const int ChessmanTopBackgroundDepth 	= 205;
	public const int ChessmanTopSpriteDepth 		= 206;
	public const int ChessmanTopSpriteOverlayDepth 	= 207;
	public const int ChessmanTopEffectDepth 		= 208;
	public const int ChessmanTopBorderDepth			= 209;
	public const int ChessmanTopIconDepth			= 210;
	public const int ChessmanTopLabelDepth			= 211;
	public const int ChessmanTopMaskDepth			= 212;

	public const int CastleDepth					= 0;				// field castle
	public const int CastleMovingDepth				= 18;
	public const int CastleTakenDepth				= 18;
	
	public const int ChestBorderDepth				= 40;				// field chest
	public const int ChestShadowDepth				= 41;
	public const int ChestSpriteDepth				= 42;
	public const int ChestGlowDepth					= 43;
	public const int ChestBorderGlowDepth			= 44;
	public const int ChestMovingBorderDepth			= 45;
	public const int ChestMovingShadowDepth			= 46;
	public const int ChestMovingSpriteDepth			= 47;
	public const int ChestMovingGlowDepth			= 48;
	public const int ChestMovingBorderGlowDepth		= 49;
	public const int ChestLightDepth				= 50;
	public const int ChestShineDepth				= 50;

	public const int FlagDepth						= 50;				// field flag
	
	public const int EffectDepth					= 54;				// field others
	public const int NumberDepth					= 55;

	public const int ResultMaskDepth				= 91;
	public const int ResultBackingDepth				= 92;
	public const int ResultLineDepth				= 93;
	public const int ResultStarDepth				= 94;
	public const int ResultLightDepth				= 95;
	public const int ResultCaptionDepth				= 96;
	
	public const int BFLabelMaskDepth				= 201;				// battleField
	public const int BFKanbanDepth					= 202;
	
	public const int DialogMaskDepth				= 201;				// DCDialog
	public const int DialogBackgroundDepth			= 202;
	public const int DialogCornerDepth				= 202;
	public const int DialogBackground2Depth			= 203;
	public const int DialogBackground3Depth			= 205;
	public const int DialogBorderDepth				= 204;
	public const int DialogButtonDepth				= 206;
	public const int DialogTextDepth				= 207;

	public const int LobbyButtonDepth				= 0;				// for card, horse, save, select
	public const int LobbyButtonTagDepth			= 1;
	public const int LobbyButtonLabelDepth			= 2;
	public const int LobbyButtonMaskDepth			= 3;

	//---------------------------------------------------------------------
	// Z
	//---------------------------------------------------------------------
	public const float NormalZ						= 0.0f;
	public const float FXZ							= -10.0f;
	public const float MaskZ						= -100f;
	public const float MaskLabelZ					= -200f;
	
	//---------------------------------------------------------------------
	// BATTLE_FIELD	
	//---------------------------------------------------------------------
	public const float GameSpeedDefault				= 1.7f;
	public const float GameSpeedFast				= 2.0f;
	
	public const float PageFadingDuration			= 1.0f;
	public const float ActionAreaShowDuration		= 0.2f;
	
	public const float FallingChessmanDuration		= 0.6f;
	
	public const bool EnableL10nDialog				= true;

	//---------------------------------------------------------------------
	// string id
	//---------------------------------------------------------------------
	public const string DefaultIconName			= "action fireball";
	
	//---------------------------------------------------------------------
	// number
	//---------------------------------------------------------------------
	public const int MaxTeamNumber					= 20;				// 能出戰の武將數量
	public const int MaxSellNumber					= 10;				// 一次最多賣出數量
	public const int SmeltNumber					= 5;				// 進行一次熔煉最多素材數量
	public const int tipsCount						= 20;
	public const int teamRemindNumber				= 5;
	public const int PokeGameNumber					= 25;
	
	//---------------------------------------------------------------------
	// etc
	//---------------------------------------------------------------------
	public static Color DamageColor 				= new Color(0.78431374f, 0, 0.000f, 1);
	public static Color CriticalColor 				= new Color(1, 1, 0.000f, 1);
	public static Color NormalColor 				= new Color(1, 1, 1, 1);
	public static Color PositiveColor 				= new Color(0.533f, 1, 0.325f, 1);
	public static Color NegativeColor 				= new Color(1, 0.651f, 0.549f, 1);
	public static Color FullSPColor 				= new Color(0, 0.898f, 0.867f, 1);
	public static Color ChessmanLabelMarkedColor	= new Color(0.533f, 1, 0.325f, 1);
	public static Color ChessmanLabelWarningColor 	= new Color(1, 0.047f, 0, 1);
	public static Color CompanionFriendColor 		= new Color(1, 0.886f, 0.255f, 1);
	public static Color CompanionStrangerColor 		= new Color(1, 0.047f, 0, 1);
	public static Color SmeltCostColor 				= new Color(0.173f, 0.075f, 0, 1);
	public static Color SmeltCostWarningColor 		= new Color(1, 0.047f, 0, 1);
	
	public const string EventShowDetail 			= "show detail info";					// arg is MonsterListItem
	public const string OnUnitPositionChange 		= "on unit position change";			// arg is MonsterListItem
	public const string OnEnchantmentChange 		= "on enchantment change";				// arg is Enchantment
	
	public const string HeroIdleEventName			= "heroIdle";
	public const string DungeonStartEventName 		= "dungeonStart";
	public const string BattleStartEventName 		= "battleStart";
	public const string EndOfBattleStartEventName 	= "endOfBattleStart";
	public const string BattleEndEventName 			= "battleEnd";
	
	public const string DeathAnimation 				= "death animation";
	
	//---------------------------------------------------------------------
	// Billing states
	//---------------------------------------------------------------------
	public const string PurchaseAwaitingConfirmation 				= "PurchaseAwaitingConfirmation";
	public const string PurchaseSuccessful 							= "PurchaseSuccessful";
	public const string PurchaseFailed 								= "PurchaseFailed";
	public const string PurchaseCancelled 							= "PurchaseCancelled";
	public const string PurchaseCompleteWithError 					= "PurchaseCompleteWithError";
	public const string PurchaseNeedTryAgain 						= "PurchaseNeedTryAgain";
	
	//---------------------------------------------------------------------
	// Google Play IAB were integrated in PurchaseManager
	//---------------------------------------------------------------------
	public const string PurchaseBillingCheckFinishedGP 				= "BillingCheckedFinish";
	public const string PurchaseQuerySucceededGP 					= "PurchaseQuerySucceeded";
	public const string PurchaseQueryFailedGP 						= "PurchaseQueryFailed";
	public const string PurchaseFindNotConsumeItemGP 				= "PurchaseFindNotConsumeItem";
	public const string PurchaseValidGP 							= "PurchaseValid";
	public const string PurchaseInvalidGP 							= "PurchaseInvalid";
	public const string PurchaseNeedValidateAgainGP 				= "PurchaseNeedValidateAgain";
	public const string PurchaseConsumeSucceededGP 					= "PurchaseConsumeSucceeded";
	public const string PurchaseConsumeFailedGP 					= "PurchaseConsumeFailed";
	public const string PurchaseSucceededGP 						= "PurchaseSucceeded";
	public const string PurchaseFailedGP 							= "PurchaseFailed";
}
