using System;
using System.Text;
using java.io;
using java.util;
using org.json.simple;
using org.json.simple.parser;

/// <summary>
/// This <code>ParseResponseJson</code> class parses a json response from
/// Documentum REST Services.
/// </summary>
public class ParseResponseJson : Object
{
    private static JSONArray m_OutArray = new JSONArray();

    /// <summary>
    /// Returns the href of the first link whose rel ends with type. Returns null when there is no
    /// "links" key, no match, or the input fails to parse.
    /// </summary>
    public static string GetNodeLink(string jsonString, string type)
    {
        try
        {
            // Following returns JSONObject
            object obj = new JSONParser().parse(jsonString);
            // typecasting obj to JSONObject
            JSONObject jsonObject = (JSONObject)obj;
            if (jsonObject.containsKey("links"))
            {
                object tmpObj = jsonObject.get("links");
                string folderLink = getNodeLinkAsString(tmpObj, type);
                return folderLink;
            }
        }
        catch (Exception e)
        {
            // Parse and cast failures are only written to the console, and the method then returns
            // null.
            Console.Out.WriteLine(e.Message);
        }
        return null;
    }

    /// <summary>
    /// Returns the named property as text. A missing "properties" key, or bad input, gives null. A
    /// missing property inside "properties" throws on ToString, the throw is caught, and the method
    /// also returns null.
    /// </summary>
    public static string GetNodeProperty(string jsonString, string prop)
    {
        try
        {
            object obj = new JSONParser().parse(jsonString);
            // typecasting obj to JSONObject
            JSONObject jsonObject = (JSONObject)obj;
            if (jsonObject.containsKey("properties"))
            {
                JSONObject properties = (JSONObject)jsonObject.get("properties");
                string value = properties.get(prop).ToString();
                return value;
            }
        }
        catch (Exception e)
        {
            Console.Out.WriteLine(e.Message);
        }
        return null;
    }

    public static string SimplifyJson(string connTitle, string jsonFile1, string jsonFile2)
    {
        // Null is returned only when both responses are null or empty. If just one is present,
        // that one alone is parsed.
        if ((jsonFile1 == null || jsonFile1.Length == 0) && (jsonFile2 == null || jsonFile2.Length == 0))
        {
            return null;
        }

        try
        {
            JSONObject jsonObject = new JSONObject();
            // m_OutArray is shared static state, so it is cleared here before the first parse.
            // Without the clear, entries from the previous call would be written again; both parse
            // calls then append into the same list.
            m_OutArray.clear();

            // The first response is parsed with currentVersionOnly set, which skips the lock-owner
            // and virtual-document fields for its entries. The second response gets the full set.
            // Its entries follow the first response's entries in the output.
            parseJson(connTitle, jsonFile1, true);
            parseJson(connTitle, jsonFile2, false);

            jsonObject.put("children", m_OutArray);

            // The output always goes to response.json in the TEMP directory, so each call
            // overwrites the file from the previous call. The file path is returned, not the JSON
            // text.
            string file = Environment.GetEnvironmentVariable("TEMP") + "\\response.json";
            
            FileWriter file2 = new FileWriter(file);
            file2.write(jsonObject.toJSONString());
            file2.flush();
            file2.close();

            return file;
        }
        catch (Exception e)
        {
            Console.Out.WriteLine(e.Message);
        }
        return null;
    }

    public static string SimplifyVdocJson(string connTitle, string jsonFile, string objectId)
    {
        // A missing or empty response returns null here.
        if (jsonFile == null || jsonFile.Length == 0)
        {
            return null;
        }

        try
        {
            JSONObject jsonObject = new JSONObject();
            m_OutArray.clear();
            parseVdocJson(connTitle, jsonFile, objectId);

            jsonObject.put("children", m_OutArray);

            string file = Environment.GetEnvironmentVariable("TEMP") + "\\response.json";
            
            FileWriter file2 = new FileWriter(file);
            file2.write(jsonObject.toJSONString());
            file2.flush();
            file2.close();

            return file;
        }
        catch (Exception e)
        {
            Console.Out.WriteLine(e.Message);
        }
        return null;
    }

    private static void parseJson(string connTitle, string myJsonString, bool currentVersionOnly)
    {
        // currentVersionOnly is carried as 1 or 0 and compared against 0 below.
        int currentVersionOnlyVar = currentVersionOnly ? 1 : 0;
        // The current user is fetched before the empty-input check, so the connection is queried
        // even when there is nothing to parse.
        string currentUser = HttpRestUtil.GetCurrentUser(connTitle);
        if (myJsonString == null || myJsonString.Length == 0)
        {
            return;
        }

        try
        {
            // Following returns JSONObject	
            object obj = new JSONParser().parse(myJsonString);

            // typecasting obj to JSONObject
            JSONObject jsonObject = (JSONObject)obj;

            if (jsonObject.containsKey("entries"))
            {
                object tmpObject = jsonObject.get("entries");
                if (tmpObject is JSONArray)
                {
                    JSONArray jsonArrayFromString = (JSONArray)tmpObject;

                    for (int i = 0; i < jsonArrayFromString.size(); i++)
                    {
                        // Array items that are not objects are skipped without output. Every
                        // object item produces exactly one output entry, even if none of its keys
                        // are present.
                        if (jsonArrayFromString.get(i) is JSONObject)
                        {
                            JSONObject jsonObjOut = new JSONObject();
                            object objTmp1 = jsonArrayFromString.get(i);

                            string serverPath = null;
                            string entryTitle = null;
                            int isCabinet = 0;

                            if (((JSONObject)objTmp1).containsKey("id"))
                            {
                                jsonObjOut.put("serverPath", ((JSONObject)objTmp1).get("id").ToString());
                                serverPath = ((JSONObject)objTmp1).get("id").ToString();
                            }

                            if (((JSONObject)objTmp1).containsKey("title"))
                            {
                                entryTitle = ((JSONObject)objTmp1).get("title").ToString();
                                jsonObjOut.put("name", entryTitle);
                            }

                            if (((JSONObject)objTmp1).containsKey("content"))
                            {
                                object objTmp2 = ((JSONObject)objTmp1).get("content");

                                if (((JSONObject)objTmp2).containsKey("properties"))
                                {
                                    object objTmp3 = ((JSONObject)objTmp2).get("properties");

                                    if (((JSONObject)objTmp3).containsKey("r_object_type"))
                                    {
                                        string objType = ((JSONObject)objTmp3).get("r_object_type").ToString();
                                        string containerType = getContainerType(objType);
                                        // isCabinet is recorded here so the virtual-document
                                        // lookup below can be skipped for cabinets.
                                        if (containerType.Equals("Cabinet"))
                                            isCabinet = 1;
                                        jsonObjOut.put("type", containerType);
                                        jsonObjOut.put("isContainer", getIsContainer(objType));
                                    }

                                    // The "r_lock_owner" key may hold an empty string. That is
                                    // reported as not checked out, and so not checked out by the
                                    // current user.
                                    if (currentVersionOnlyVar == 0 && ((JSONObject)objTmp3).containsKey("r_lock_owner"))
                                    {
                                        string checkedoutLockOwner = ((JSONObject)objTmp3).get("r_lock_owner").ToString();
                                        jsonObjOut.put("isCheckedOutByCurrentUser", getCheckedoutCurrentUser(currentUser, checkedoutLockOwner));
                                        jsonObjOut.put("isCheckedOut", getCheckoutState(checkedoutLockOwner));
                                    }

                                    // This check and the virtual-document lookup run only for the
                                    // non-current-version pass. They make one extra service call
                                    // per entry, so a listing of 50 documents costs 50 calls. A
                                    // cabinet gets no call and is reported as not virtual.
                                    if (serverPath != null && serverPath.Length != 0 && currentVersionOnlyVar == 0)
                                    {
                                        // When isCabinet is 1, an empty string is used in place of
                                        // the service reply, and the empty string falls through to
                                        // "false" below.
                                        string vdocResp = (isCabinet == 1) ? "" : HttpRestUtil.IsVirtualDocument(connTitle, serverPath);
                                        if (vdocResp.Length != 0 && vdocResp.Equals("1"))
                                        {
                                            jsonObjOut.put("isVirtualDoc", "true");
                                        }
                                        else
                                        {
                                            jsonObjOut.put("isVirtualDoc", "false");
                                        }
                                    }

                                    if (((JSONObject)objTmp3).containsKey("a_content_type"))
                                    {
                                        string resp = ((JSONObject)objTmp3).get("a_content_type").ToString();
                                        string contentType = getContentType(resp, entryTitle);
                                        jsonObjOut.put("fileType", contentType);
                                    }

                                    if (((JSONObject)objTmp3).containsKey("r_object_id"))
                                    {
                                        string resp = ((JSONObject)objTmp3).get("r_object_id").ToString();
                                        jsonObjOut.put("objectId", resp);
                                    }

                                    // Multiple labels are joined with commas, for example
                                    // ["1.0","CURRENT"] becomes "1.0,CURRENT". An empty label list
                                    // adds no versionLabel key.
                                    if (((JSONObject)objTmp3).containsKey("r_version_label"))
                                    {
                                        string resp = getVersionLabel(objTmp3);
                                        if (resp != null && resp.Length != 0)
                                        {
                                            jsonObjOut.put("versionLabel", resp);
                                        }
                                    }
                                }

                                if (((JSONObject)objTmp2).containsKey("links"))
                                {
                                    object objTmp3 = ((JSONObject)objTmp2).get("links");
                                    // Both link kinds are looked up on the same links array, and
                                    // only non-empty hrefs are written out.
                                    string folderLink = getNodeLinkAsString(objTmp3, "linkrel/folders");
                                    string docLink = getNodeLinkAsString(objTmp3, "linkrel/documents");
                                    
                                    if (folderLink != null && folderLink.Length != 0)
                                    {
                                        jsonObjOut.put("folderLink", folderLink);
                                    }

                                    if (docLink != null && docLink.Length != 0)
                                    {
                                        jsonObjOut.put("documentLink", docLink);
                                    }
                                }
                            }

                            m_OutArray.add(jsonObjOut);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any failure stops the loop, but entries already added stay in m_OutArray and are
            // still written out by the caller.
            Console.Out.WriteLine(e.Message);
        }
    }

    private static void parseVdocJson(string connTitle, string myJsonString, string objectId)
    {
        string currentUser = HttpRestUtil.GetCurrentUser(connTitle);
        if (myJsonString == null || myJsonString.Length == 0)
        {
            return;
        }

        try
        {
            // Following returns JSONObject	
            object obj = new JSONParser().parse(myJsonString);

            // typecasting obj to JSONObject
            JSONObject jsonObject = (JSONObject)obj;

            if (jsonObject.containsKey("entries"))
            {
                object tmpObject = jsonObject.get("entries");
                if (tmpObject is JSONArray)
                {
                    JSONArray jsonArrayFromString = (JSONArray)tmpObject;

                    for (int i = 0; i < jsonArrayFromString.size(); i++)
                    {
                        if (jsonArrayFromString.get(i) is JSONObject)
                        {
                            string entryTitle = null;
                            JSONObject jsonObjOut = new JSONObject();
                            object objTmp1 = jsonArrayFromString.get(i);

                            if (((JSONObject)objTmp1).containsKey("content"))
                            {
                                object objTmp2 = ((JSONObject)objTmp1).get("content");

                                if (((JSONObject)objTmp2).containsKey("properties"))
                                {
                                    object objTmp3 = ((JSONObject)objTmp2).get("properties");

                                    if (((JSONObject)objTmp3).containsKey("r_object_id"))
                                    {
                                        // The document whose id matches objectId is left out of
                                        // its own listing. The continue skips this entry before
                                        // anything is added to the output.
                                        if (objectId.Equals(((JSONObject)objTmp3).get("r_object_id").ToString()))
                                        {
                                            continue;
                                        }
                                    }

                                    if (((JSONObject)objTmp3).containsKey("object_name"))
                                    {
                                        entryTitle = ((JSONObject)objTmp3).get("object_name").ToString();
                                        jsonObjOut.put("name", entryTitle);
                                    }

                                    if (((JSONObject)objTmp3).containsKey("r_object_type"))
                                    {
                                        string objType = ((JSONObject)objTmp3).get("r_object_type").ToString();
                                        jsonObjOut.put("type", getContainerType(objType));
                                        jsonObjOut.put("isContainer", getIsContainer(objType));
                                    }
                                    else
                                    {
                                        // An entry with no "r_object_type" property still gets
                                        // type "General" and isContainer "false". The lock fields
                                        // below also default to "false". This keeps the keys
                                        // present on every child that has properties.
                                        jsonObjOut.put("type", "General");
                                        jsonObjOut.put("isContainer", "false");
                                    }

                                    if (((JSONObject)objTmp3).containsKey("r_lock_owner"))
                                    {
                                        string checkedoutLockOwner = ((JSONObject)objTmp3).get("r_lock_owner").ToString();
                                        jsonObjOut.put("isCheckedOutByCurrentUser", getCheckedoutCurrentUser(currentUser, checkedoutLockOwner));
                                        jsonObjOut.put("isCheckedOut", getCheckoutState(checkedoutLockOwner));
                                    }
                                    else
                                    {
                                        jsonObjOut.put("isCheckedOutByCurrentUser", "false");
                                        jsonObjOut.put("isCheckedOut", "false");
                                    }

                                    if (((JSONObject)objTmp3).containsKey("a_content_type"))
                                    {
                                        string resp = ((JSONObject)objTmp3).get("a_content_type").ToString();
                                        string contentType = getContentType(resp, entryTitle);
                                        jsonObjOut.put("fileType", contentType);
                                    }
                                }
                            }

                            if (((JSONObject)objTmp1).containsKey("links"))
                            {
                                object objTmp2 = ((JSONObject)objTmp1).get("links");
                                // For virtual-document children, serverPath holds the href of the
                                // "edit" link rather than the entry id used by parseJson. It is
                                // null when no such link exists.
                                jsonObjOut.put("serverPath", getNodeLinkAsString(objTmp2, "edit"));
                            }

                            m_OutArray.add(jsonObjOut);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Console.Out.WriteLine(e.Message);
        }
    }

    private static string getNodeLinkAsString(object objTmp3, string rel)
    {
        try
        {
            if (objTmp3 is JSONArray)
            {
                JSONArray jsonLinksArray = (JSONArray)objTmp3;

                for (int i = 0; i < jsonLinksArray.size(); i++)
                {
                    if (jsonLinksArray.get(i) is JSONObject)
                    {
                        object objLinkTmp = jsonLinksArray.get(i);
                        // A rel only has to end with the requested value. For example,
                        // "linkrel/folders" matches a full URI ending in that text. The first
                        // matching link that also has an href wins, and later matches are ignored.
                        if (((JSONObject)objLinkTmp).containsKey("rel") && ((JSONObject)objLinkTmp).get("rel").ToString().EndsWith(rel, StringComparison.Ordinal)
                            && ((JSONObject)objLinkTmp).containsKey("href"))
                        {
                            return ((JSONObject)objLinkTmp).get("href").ToString();
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Console.Out.WriteLine(e.Message);
        }
        return null;
    }

    private static string getNodeLinkAsString(object objTmp3, string rel, string title)
    {
        try
        {
            if (objTmp3 is JSONArray)
            {
                JSONArray jsonLinksArray = (JSONArray)objTmp3;

                for (int i = 0; i < jsonLinksArray.size(); i++)
                {
                    if (jsonLinksArray.get(i) is JSONObject)
                    {
                        object objLinkTmp = jsonLinksArray.get(i);
                        // This overload also requires the link title to end with the given title.
                        // Both suffix tests are ordinal, so they are case-sensitive.
                        if (((JSONObject)objLinkTmp).containsKey("rel") && ((JSONObject)objLinkTmp).get("rel").ToString().EndsWith(rel, StringComparison.Ordinal)
                            && ((JSONObject)objLinkTmp).containsKey("title") && ((JSONObject)objLinkTmp).get("title").ToString().EndsWith(title, StringComparison.Ordinal)
                            && ((JSONObject)objLinkTmp).containsKey("href"))
                        {
                            return ((JSONObject)objLinkTmp).get("href").ToString();
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Console.Out.WriteLine(e.Message);
        }
        return null;
    }

    /*
     * s_object_type = 'dm_cabinet'
     * s_object_type = 'dm_folder'
     * s_object_type = 'dm_document'
     */
    private static string getContainerType(string objType)
    {
        string containerType = "General";
        if (objType.Equals("dm_cabinet"))
        {
            containerType = "Cabinet";
        }
        else if (objType.Equals("dm_folder"))
        {
            containerType = "Folder";
        }
        else if (objType.Equals("dm_document"))
        {
            containerType = "File";
        }
        return containerType;
    }

    private static string getIsContainer(string objType)
    {
        // Only cabinets and folders are containers. The result is the text "true" or "false", not
        // a boolean.
        string containerType = "false";
        if (objType.Equals("dm_cabinet") || objType.Equals("dm_folder"))
        {
            containerType = "true";
        }
        return containerType;
    }

    /// <summary>
    /// Reports "true" only for a non-empty lock owner that equals the current user exactly,
    /// including case.
    /// </summary>
    private static string getCheckedoutCurrentUser(string currentUser, string checkedoutLockOwner)
    {
        if (checkedoutLockOwner.Length != 0 && checkedoutLockOwner.Equals(currentUser))
        {
            return "true";
        }
        return "false";
    }

    private static string getCheckoutState(string checkedoutLockOwner)
    {
        if (checkedoutLockOwner.Length != 0)
        {
            return "true";
        }
        return "false";
    }

    /// <summary>
    /// A real content type is passed through as it is. For "unknown", the text after the last dot
    /// of the title is used instead, so "report.final.pdf" gives "pdf". A title with no dot, or
    /// with a dot only at the start like ".profile", gives "General", and so does an empty content
    /// type.
    /// </summary>
    private static string getContentType(string contentType, string title)
    {
        if (contentType.Length != 0)
        {
            if (!contentType.Equals("unknown"))
            {
                return contentType;
            }

            // title is the entry title and may be null if the entry had none; that gives "General".
            int dotIndex = title == null ? -1 : title.LastIndexOf('.');
            if (dotIndex > 0)
            {
                return title.Substring(dotIndex + 1);
            }
        }

        return "General";
    }

    private static string getVersionLabel(object r_version_label)
    {
        StringBuilder sb = new StringBuilder();
        // The "r_version_label" value is expected to be a JSON array. Each element is appended
        // using its text form.
        JSONArray tmpArr = (JSONArray)((JSONObject)r_version_label).get("r_version_label");
        for (int i = 0; i < tmpArr.size(); i++)
        {
            sb.Append(tmpArr.get(i));
            if (i < tmpArr.size() - 1)
            {
                sb.Append(",");
            }
        }
        return sb.ToString();
    }
}
