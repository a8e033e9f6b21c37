/*
 * Defines the storage key strings shared by the progress, event, rating and share code. The class
 * is abstract, so it is never instantiated and only its constants are used.
 */
using UnityEngine;
using RalbeVex.Public;
using SimpleJSON;

public abstract class RecordKey{
  public const string Level="Level";
  public const string DailyTopReachedLevel="DailyTopReachedLevel";
  public const string DailyTopFinishedLevel="DailyTopFinishedLevel";
  public const string VersionRun="VersionRun";
  public const string QuCmpl="QuCmpl";
  public const string FirstRun="FirstRun";
  public const string SwipeMention="SwipeMention";
  /// <summary>
  /// The stored text differs from the constant's name; the value is the key on disk, so it must
  /// stay as it is.
  /// </summary>
  public const string StuckMention="StackMention";
  public const string FirstHTP="FirstHTP";
  public const string SizeMention="SizeMention";
  public const string NotificationRequestPop="NotificationRequestPop";
  public const string HaveClickRate="HaveClickRate";
  public const string HaveClickEmailWithRate="HaveClickEmailWithRate";
  public const string FBShareOnce="FBShare";
  public const string TwitterShareOnce="TwitterShare";
  /// <summary>
  /// Used as a prefix; ShareHelper appends the stage number, giving keys such as "ShareIndex3".
  /// </summary>
  public const string ShareStage="ShareIndex";
}
