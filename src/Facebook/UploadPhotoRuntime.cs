/*
 * Uploads photos to Facebook: to the profile, to an existing album or to a new album. It can also
 * record the result in a dataset. The account record is taken from a session or built from
 * activity credentials. The list of photo files is built from a path and filter options, and the
 * caption and album settings are copied onto the record. After the token step returns NoError, the
 * client uploads and returns a dataset. That dataset is stored only when both the result and the
 * dataset name are present.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Automation;

using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Utilities.v10;
using BelveNex.Utilities.v10.Filter;
using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Activities.Facebook;
using System.Dynamic;
using BelveNex.Resources.Plugins.Network;


namespace BelveNex.Plugins.Network.Runtime.Activities.Facebook
{
    /// <summary>
    /// Executes Facebook Upload Photo Activity.
    /// </summary>
    [ActivityRuntime(Executes = typeof(UploadPhotoActivity))]
    public class UploadPhotoRuntime : ActivityRuntime 
    {
        /// <summary>
        /// Upload photos to the profile, to an existing album or to a newly created album.
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var ubinder = args.Binder as UploadPhotoBinder;
            Facebookclient client = new Facebookclient();
            TokenValidity tokencontrol = new TokenValidity();
            Types.DataSet ds = null;
            FBConstruct accountinfo=null;
            
            // Required fields are checked before the account file, the session or any files are
            // looked at.
            NullCheck(ubinder);

            //if no automatic extension of token (meaning do not auto extend)
            if (!ubinder.bAutoExtendToken)
            {
                //if facebook account not exist
                if (!File.Exists(FacebookSystemProperties.UserAcctFilePath()))
                    throw new ActivityException(FacebookErrors.COULDNT_FIND_AN_ACCOUNT, R.ErrorFacebookNoAccount);
            }

            //if session
            if (ubinder.Provider == ConnectionType.BelveNexEngine)
            {
                //check if variable is null or not defined.
                if (Action.Sessions[ubinder.SessionName] == null)
                {
                    // No record under the session name means there is no session to use, so the
                    // upload stops with VARIABLE_NOT_EXISTS.
                    throw new ActivityException(FacebookErrors.VARIABLE_NOT_EXISTS, R.ErrorCreateSession);
                }
                accountinfo = (FBConstruct)Action.Sessions[ubinder.SessionName];

            }
            else //Provider is information in the actvity
            {
                // Activity credentials produce a new record for this run only; it is not added to
                // the sessions.
                accountinfo = new FBConstruct();

                accountinfo.UserEmail = ubinder.UserEmail;
                accountinfo.UserPassword = ubinder.UserPassword;
                accountinfo.AppID = ubinder.AppID;
                accountinfo.PageID = ubinder.PageID;
                accountinfo.AppSecret = ubinder.AppSecret;
                accountinfo.bAutoExtendToken = ubinder.bAutoExtendToken;
            }

            // Files are gathered before the token step, so a bad filter setting or date stops the
            // activity before the token is handled.
            List<string> lstFilenames = GetFileList(ubinder.PhotoFilePath, ubinder);
            accountinfo.Comment = ubinder.Comment;
            accountinfo.PhotoType = ubinder.PhotoType;
            accountinfo.AlbumID = ubinder.AlbumID;
            accountinfo.AlbumTitle = ubinder.AlbumTitle;
            // The client receives the filtered list, not the raw path, as the set of photos to
            // upload.
            accountinfo.FileList = lstFilenames;
 
            Progress = 30;

            FacebookErrors err = tokencontrol.DealWithAccessToken(accountinfo, this);

            if (err != FacebookErrors.NoError)
            {
                throw new ActivityException(err, err.GetLabel());
            }

            // The upload result is returned directly rather than through an out parameter as in
            // the search activity.
            ds = client.UploadPhoto(accountinfo, this);
            Progress = 60;
            // A null result, or an empty PhotoDataset name, means no dataset is created, and the
            // activity still completes with Progress at 90.
            if (ds != null)
            {
                if (!string.IsNullOrEmpty(ubinder.PhotoDataset))
                    this.CreateDataset(ubinder.PhotoDataset, ds);

            }
            Progress = 90;
        }

        /// <summary>
        /// The photo type picks the one extra required field: PhotoFilePath for existing photos,
        /// AlbumID for an existing album, AlbumTitle for a new album. Credentials are checked only
        /// when the session name is blank or whitespace, and AppID and AppSecret only for a custom
        /// key.
        /// </summary>
        private void NullCheck(UploadPhotoBinder binder)
        {
            if (binder.PhotoType == PhotoTypes.UseExistingPhoto)
                binder.RFilter(binder.PhotoFilePath, "PhotoFilePath");

            if (binder.PhotoType == PhotoTypes.UsePhotoAlbum)
                binder.RFilter(binder.AlbumID, "AlbumID");

            if (binder.PhotoType == PhotoTypes.CreatePhotoAlbum)
                binder.RFilter(binder.AlbumTitle, "AlbumTitle");

            if (string.IsNullOrWhiteSpace(binder.SessionName)) 
            {
                binder.RFilter(binder.UserEmail, "UserEmail");
                binder.RFilter(binder.UserPassword, "UserPassword");
                if (binder.KeyType == KeyMode.CustomKey)
                {
                    binder.RFilter(binder.AppID, "AppID");
                    binder.RFilter(binder.AppSecret, "AppSecret");
                }
            }
        }
        /// <summary>
        /// Gets the list of files containing specific information
        /// </summary>
        /// <param name="inputPath">file or folder path</param>
        /// <param name="fileOptionsClass">The user input parameters</param>
        /// <returns>A list containing selected information</returns>
        public List<String> GetFileList(string inputPath, UploadPhotoBinder fileOptionsClass)
        {
            // Starts empty and is replaced by the filter's result.
            List<String> fileList = new List<String>();


            try
            {
                //Object reference of helper class Filter
                FilterConstruct _objFilter = new FilterConstruct();
                //pass into search source
                _objFilter.Source = inputPath;
                //parse include subfolder Boolean
                _objFilter.SubFolder = fileOptionsClass.IncludeSubFolders;
                //parse mask string
                _objFilter.ExcludeMask = fileOptionsClass.ExcludeMask;
                //parse regular expression
                _objFilter.RegularExpression = fileOptionsClass.ExcludeRegularExpression;
                //parse if older than option
                _objFilter.IsOlder = fileOptionsClass.HasIfOlderThan;
                // The older-than date is parsed only when that option is on, so an unset
                // expression is never converted; a value Convert.ToDateTime can't read throws.
                if (_objFilter.IsOlder)
                {
                    _objFilter.OlderDateTime = Convert.ToDateTime(fileOptionsClass.IfOlderThan.DateTimeExpression);
                }
                _objFilter.IsNewer = fileOptionsClass.HasIfNewerThan;
                // Same rule for newer-than: conversion happens only when HasIfNewerThan is set.
                if (_objFilter.IsNewer)
                {
                    _objFilter.NewerDateTime = Convert.ToDateTime(fileOptionsClass.IfNewerThan.DateTimeExpression);
                }
                // Attribute settings are passed to the filter only when an attribute filter string
                // is present; each attribute choice is cast to int for it.
                if (!String.IsNullOrEmpty(fileOptionsClass.AttributesBinder.AttributeFilter))
                {
                    _objFilter.Readonly = (int)fileOptionsClass.AttributesBinder.ReadOnly;
                    _objFilter.Archive = (int)fileOptionsClass.AttributesBinder.Archive;
                    _objFilter.System = (int)fileOptionsClass.AttributesBinder.System;
                    _objFilter.Hidden = (int)fileOptionsClass.AttributesBinder.Hidden;
                    _objFilter.Compressed = (int)fileOptionsClass.AttributesBinder.Compression;
                    _objFilter.Encrypted = (int)fileOptionsClass.AttributesBinder.Encryption;
                }

                //Pass the datastructure back to File Filter class
                FileFilter fileFilter = new FileFilter() { StopExecution = false };
                // The filled construct goes to FileFilter with StopExecution false, and the list
                // it returns is what this method returns.
                fileList = fileFilter.GetFileList(_objFilter);
            }
            catch
            {
                // Any exception from date conversion or filtering is rethrown unchanged, keeping
                // its original stack trace, so it ends the activity.
                throw;
            }
            return fileList;

        }
    }
}
