/*
 * Loads a bundled XML configuration once, at construction, and turns its sections into typed
 * objects exposed through read-only properties. The constructor calls Read, which loads
 * Config/Config.xml and passes the root element to one reader per section: NAS types, file types,
 * settings, connection and feedback. Each reader creates a fresh object, fills it from child
 * elements and stores it in its field. Once all readers have run, the connection user agent is
 * extended with version, device and OS details.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

using Microsoft.Phone.Info;

namespace WebAxsW.Models {
  public class Config {

    private NasTypeList _nasTypeList;
    private FileTypeList _fileTypeList;
    private SettingsInfo _settingsInfo;
    private ConnectionInfo _connectionInfo;
    private FeedbackInfo _feedbackInfo;

    public NasTypeList NasTypeList {
      get {
        return _nasTypeList;
      }
    }

    public FileTypeList FileTypeList {
      get {
        return _fileTypeList;
      }
    }

    public SettingsInfo SettingInfo {
      get {
        return _settingsInfo;
      }
    }

    public ConnectionInfo ConnectionInfo {
      get {
        return _connectionInfo;
      }
    }

    public FeedbackInfo FeedbackInfo {
      get {
        return _feedbackInfo;
      }
    }


    /// <summary>
    /// Construction fails as a whole if a section element is missing, because Elements is then
    /// called on null, or if a numeric or enum value is missing or unparsable.
    /// </summary>
    public Config() {
      Read();
    }

    private void Read() {
      XElement configElement = XElement.Load( @"Config/Config.xml" );

      ReadNasTypes( configElement );
      ReadFileTypes( configElement );
      ReadSettingsInfo( configElement );
      ReadConnectionInfo( configElement );
      ReadFeedbackInfo( configElement );

      // Must run after ReadSettingsInfo and ReadConnectionInfo, since it reads the settings
      // Version and appends to the UserAgent they filled; "X" becomes "X (Version: v; Model: maker
      // name; OS version: n)".
      ConnectionInfo.UserAgent += " (Version: " + SettingInfo.Version + "; Model: " + DeviceExtendedProperties.GetValue( "DeviceManufacturer" ) + " " + DeviceExtendedProperties.GetValue( "DeviceName" ) + "; OS version: " + Environment.OSVersion.Version + ")";
    }

    private void ReadNasTypes( XElement configElement ) {
      _nasTypeList = new NasTypeList();

      XElement typesElement = configElement.Element( "nasTypes" );
      IEnumerable<XElement> typeElements = typesElement.Elements( "type" );

      foreach ( XElement typeElement in typeElements ) {
        NasTypeItem item = new NasTypeItem();
        item.Id      = ( int ) typeElement.Element( "id" );
        item.Caption = ( string ) typeElement.Element( "caption" );
        item.Url     = ( string ) typeElement.Element( "url" );

        _nasTypeList.Collection.Add( item );
        _nasTypeList.TypeDictionary.Add( item.Id, item );
      }
    }

    private void ReadFileTypes( XElement configElement ) {
      _fileTypeList = new FileTypeList();

      XElement typesElement = configElement.Element( "fileTypes" );
      IEnumerable<XElement> typeElements = typesElement.Elements( "type" );

      foreach ( XElement typeElement in typeElements ) {
        FileTypeItem item = new FileTypeItem();
        // The true argument makes the match case-insensitive, so "folder" maps to Folder; a name
        // not in the enum throws.
        item.Id = ( FileTypeItem.FileTypeId ) Enum.Parse( typeof( FileTypeItem.FileTypeId ), ( string ) typeElement.Element( "id" ), true );
        item.Caption = ( string ) typeElement.Element( "caption" );
        item.Url = ( string ) typeElement.Element( "url" );

        XElement extensionsElement = typeElement.Element( "extensions" );
        IEnumerable<XElement> extensionElements = extensionsElement.Elements( "extension" );
        foreach( XElement extensionElement in extensionElements
        ) {
          item.Extensions.Add( ( string ) extensionElement );

          // Keys are lowercased while Extensions keeps the text as written, e.g. "JPG" is keyed as
          // "jpg"; the same lowercased extension appearing under any two types throws.
          _fileTypeList.ExtDictionary.Add( ( ( string ) extensionElement ).ToLower(), item );
        }
        _fileTypeList.Collection.Add( item );
        _fileTypeList.TypeDictionary.Add( item.Id, item );

        // FolderItem and OtherItem stay unset if no entry has those ids; a second entry with
        // either id would already have thrown at TypeDictionary.Add.
        if ( item.Id == FileTypeItem.FileTypeId.Folder ) {
          _fileTypeList.FolderItem = item;
        }
        else if ( item.Id == FileTypeItem.FileTypeId.Other ) {
          _fileTypeList.OtherItem = item;
        }
      }
    }

    private void ReadSettingsInfo( XElement configElement ) {
      _settingsInfo = new SettingsInfo();

      XElement settingsInfoElement = configElement.Element( "settingsInfo" );

      XElement intervalsElement = settingsInfoElement.Element( "slideShowIntervals" );
      IEnumerable<XElement> intervalElements = intervalsElement.Elements( "interval" );
      foreach ( XElement intervalElement in intervalElements
      ) {
        // Values are kept in document order.
        _settingsInfo.SlideShowIntervals.Add( Int32.Parse( ( string ) intervalElement ) );
      }

      XElement fileSizeLimitsElement = settingsInfoElement.Element( "fileSizeLimits" );
      IEnumerable<XElement> limitElements = fileSizeLimitsElement.Elements( "limit" );
      foreach ( XElement limitElement in limitElements
      ) {
        _settingsInfo.FileSizeLimits.Add( Int32.Parse( ( string ) limitElement ) );
      }

      _settingsInfo.TileItemsLimit = Int32.Parse( ( string ) settingsInfoElement.Element( "tileItemsLimit" ) );
    }

    private void ReadConnectionInfo( XElement configElement ) {
      _connectionInfo = new ConnectionInfo();

      XElement connectionInfoElement = configElement.Element( "connectionInfo" );

      // String casts give null for a missing element instead of throwing, unlike the Int32.Parse
      // lines below.
      _connectionInfo.UserAgent            = ( string ) connectionInfoElement.Element( "userAgent" );
      _connectionInfo.BuffaloNasUrl        = ( string ) connectionInfoElement.Element( "buffaloNasUrl" );
      _connectionInfo.ConnectionTimeout    = Int32.Parse( ( string ) connectionInfoElement.Element( "connectionTimeout" ) );
      // Only this value is scaled by 1000, e.g. 30 becomes 30000; the other numbers are stored as
      // written.
      _connectionInfo.DisconnectedTimeout  = Int32.Parse( ( string ) connectionInfoElement.Element( "disconnectedTimeout" ) ) * 1000;
      _connectionInfo.SharedUrlTtl         = Int32.Parse( ( string ) connectionInfoElement.Element( "sharedUrlTtl" ) );
      _connectionInfo.SharedUrlLimitMin    = Int32.Parse( ( string ) connectionInfoElement.Element( "sharedUrlLimitMin" ) );
      _connectionInfo.SharedUrlLimitMax    = Int32.Parse( ( string ) connectionInfoElement.Element( "sharedUrlLimitMax" ) );
      _connectionInfo.TimesOfRetry         = Int32.Parse( ( string ) connectionInfoElement.Element( "timesOfRetry" ) );
    }

    private void ReadFeedbackInfo( XElement configElement ) {
      _feedbackInfo = new FeedbackInfo();

      XElement feedbackInfoElement = configElement.Element( "feedbackInfo" );

      // Boolean.Parse accepts "true" or "false" in any case with surrounding whitespace; any other
      // text throws.
      _feedbackInfo.EnabledFeedback = Boolean.Parse( ( string ) feedbackInfoElement.Element( "enabledFeedback" ) );
      _feedbackInfo.FeedbackMailTo = ( string ) feedbackInfoElement.Element( "feedbackMailTo" );
    }

  }

}
