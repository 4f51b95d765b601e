/*
 * Reduces JSON responses from a REST service to a flat "children" list of plain string fields, and
 * also reads single links or properties out of one response. SimplifyJson and SimplifyVdocJson
 * clear the shared static m_OutArray, fill it through parseJson or parseVdocJson, wrap it under a
 * "children" key and write it to response.json in the TEMP folder, returning that path. Both
 * parsers turn every object entry into one output object and use the small get* helpers to turn
 * raw type, lock and content values into strings. Failures are printed to the console and turn
 * into a null result, or into a partly filled list.
 */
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
    /// <summary>
    /// Output list shared by both Simplify methods: it is cleared at the start of each of them, so
    /// after a call it holds only the entries from that call.
    /// </summary>
    private static JSONArray m_OutArray = new JSONArray();

    /// <summary>
    /// Parses the response and returns the href of the first top-level link whose rel ends with
    /// type. It returns null when there is no "links" key, nothing matches, or parsing or the cast
    /// to JSONObject throws.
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
                object links = jsonObject.get("links");
                string link = getNodeLinkAsString(links, type);
                return link;
            }
        }
        catch (Exception e)
        {
            Console.Out.WriteLine(e.Message);
        }
        return null;
    }

    /// <summary>
    /// Returns the string form of properties[prop]. If prop is absent, get gives null and the
    /// ToString call throws a NullReferenceException; that is caught, its message printed and null
    /// returned, as for a response without "properties".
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

    /// <summary>
    /// Returns null only when both inputs are empty. If just one is empty, the matching parseJson
    /// call returns at once, so the file holds the other list alone.
    /// </summary>
    public static string SimplifyJson(string connTitle, string folderJson, string documentJson)
    {
        if ((folderJson == null || folderJson.Length == 0) && (documentJson == null || documentJson.Length == 0))
        {
            return null;
        }

        try
        {
            JSONObject jsonObject = new JSONObject();
            m_OutArray.clear();

            // Folder entries go first with currentVersionOnly true, which leaves out lock and
            // virtual-document fields. Document entries follow with them, so the output keeps
            // folders ahead of documents.
            parseJson(connTitle, folderJson, true);
            parseJson(connTitle, documentJson, false);

            jsonObject.put("children", m_OutArray);

            // Every call writes to the same fixed path and replaces the earlier file. If TEMP is
            // unset, the null concatenates as empty and the path becomes "\response.json".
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

    /// <summary>
    /// objectId identifies the parent object, so parseVdocJson can drop its entry from its own list
    /// of children.
    /// </summary>
    public static string SimplifyVdocJson(string connTitle, string childrenJson, string objectId)
    {
        // A missing or empty response returns null here.
        if (childrenJson == null || childrenJson.Length == 0)
        {
            return null;
        }

        try
        {
            JSONObject jsonObject = new JSONObject();
            m_OutArray.clear();
            // Only one parse runs here: the list holds the children alone, with no folder and
            // document split.
            parseVdocJson(connTitle, childrenJson, objectId);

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

    /// <summary>
    /// Adds one output object per entry of the response to m_OutArray. When currentVersionOnly is
    /// true, the lock fields and isVirtualDoc are not written.
    /// </summary>
    private static void parseJson(string connTitle, string myJsonString, bool currentVersionOnly)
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

            // A response without "entries", or with a non-array value there, adds nothing.
            if (jsonObject.containsKey("entries"))
            {
                object entries = jsonObject.get("entries");
                if (entries is JSONArray)
                {
                    JSONArray jsonArrayFromString = (JSONArray)entries;

                    for (int i = 0; i < jsonArrayFromString.size(); i++)
                    {
                        // Array items that are not JSON objects are skipped without output.
                        if (jsonArrayFromString.get(i) is JSONObject)
                        {
                            JSONObject jsonObjOut = new JSONObject();
                            JSONObject entry = (JSONObject)jsonArrayFromString.get(i);

                            string serverPath = null;
                            string entryTitle = null;
                            // Set to 1 only for dm_cabinet entries, so the virtual-document
                            // request below is skipped for cabinets.
                            int isCabinet = 0;

                            if (entry.containsKey("id"))
                            {
                                // The entry id is kept in serverPath too, since the
                                // virtual-document request below needs it.
                                jsonObjOut.put("serverPath", entry.get("id").ToString());
                                serverPath = entry.get("id").ToString();
                            }

                            if (entry.containsKey("title"))
                            {
                                entryTitle = entry.get("title").ToString();
                                jsonObjOut.put("name", entryTitle);
                            }

                            if (entry.containsKey("content"))
                            {
                                // If content is not a JSON object this cast throws and the catch
                                // ends the whole loop. Entries added before stay in m_OutArray, so
                                // the result is a partial list rather than null.
                                JSONObject content = (JSONObject)entry.get("content");

                                if (content.containsKey("properties"))
                                {
                                    JSONObject properties = (JSONObject)content.get("properties");

                                    if (properties.containsKey("r_object_type"))
                                    {
                                        string objType = properties.get("r_object_type").ToString();
                                        string containerType = getContainerType(objType);
                                        if (containerType.Equals("Cabinet"))
                                            isCabinet = 1;
                                        jsonObjOut.put("type", containerType);
                                        jsonObjOut.put("isContainer", getIsContainer(objType));
                                    }

                                    // The lock owner is written only in the document pass. An
                                    // empty owner string gives false for both flags.
                                    if (!currentVersionOnly && properties.containsKey("r_lock_owner"))
                                    {
                                        string checkedoutLockOwner = properties.get("r_lock_owner").ToString();
                                        jsonObjOut.put("isCheckedOutByCurrentUser", getCheckedoutCurrentUser(currentUser, checkedoutLockOwner));
                                        jsonObjOut.put("isCheckedOut", getCheckoutState(checkedoutLockOwner));
                                    }

                                    if (serverPath != null && serverPath.Length != 0 && !currentVersionOnly)
                                    {
                                        // For a cabinet vdocResp is "", so no request is made and
                                        // isVirtualDoc is "false". Otherwise only an exact "1"
                                        // from IsVirtualDocument gives "true"; any other text
                                        // gives "false".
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

                                    if (properties.containsKey("a_content_type"))
                                    {
                                        string resp = properties.get("a_content_type").ToString();
                                        // entryTitle comes from the entry title, so a null title
                                        // leaves getContentType nothing to fall back on when the
                                        // type is "unknown".
                                        string contentType = getContentType(resp, entryTitle);
                                        jsonObjOut.put("fileType", contentType);
                                    }

                                    if (properties.containsKey("r_object_id"))
                                    {
                                        string resp = properties.get("r_object_id").ToString();
                                        jsonObjOut.put("objectId", resp);
                                    }

                                    if (properties.containsKey("r_version_label"))
                                    {
                                        // The labels are joined with commas; an empty joined
                                        // string means no versionLabel field is written.
                                        string resp = getVersionLabel(properties);
                                        if (resp != null && resp.Length != 0)
                                        {
                                            jsonObjOut.put("versionLabel", resp);
                                        }
                                    }
                                }

                                if (content.containsKey("links"))
                                {
                                    object links = content.get("links");
                                    // Matching is by rel suffix, so a rel whose text ends in
                                    // "/linkrel/folders" yields folderLink. Absent links leave the
                                    // field out rather than storing null.
                                    string folderLink = getNodeLinkAsString(links, "linkrel/folders");
                                    string docLink = getNodeLinkAsString(links, "linkrel/documents");
                                    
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

                            // Added even when the entry had none of the known keys, so every
                            // object entry yields one output object, possibly empty.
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

    /// <summary>
    /// Like parseJson, but the name comes from object_name, and type and lock fields fall back to
    /// defaults. serverPath is the href of the entry link whose rel ends with "edit", and the entry
    /// for objectId itself is dropped.
    /// </summary>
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
                object entries = jsonObject.get("entries");
                if (entries is JSONArray)
                {
                    JSONArray jsonArrayFromString = (JSONArray)entries;

                    for (int i = 0; i < jsonArrayFromString.size(); i++)
                    {
                        if (jsonArrayFromString.get(i) is JSONObject)
                        {
                            string entryTitle = null;
                            JSONObject jsonObjOut = new JSONObject();
                            JSONObject entry = (JSONObject)jsonArrayFromString.get(i);

                            if (entry.containsKey("content"))
                            {
                                JSONObject content = (JSONObject)entry.get("content");

                                if (content.containsKey("properties"))
                                {
                                    JSONObject properties = (JSONObject)content.get("properties");

                                    if (properties.containsKey("r_object_id"))
                                    {
                                        // A null objectId makes this Equals call throw at the
                                        // first entry with r_object_id. The catch then ends
                                        // parsing with no entries added.
                                        if (objectId.Equals(properties.get("r_object_id").ToString()))
                                        {
                                            // Skips the parent so it is not listed among its own
                                            // children.
                                            continue;
                                        }
                                    }

                                    if (properties.containsKey("object_name"))
                                    {
                                        entryTitle = properties.get("object_name").ToString();
                                        jsonObjOut.put("name", entryTitle);
                                    }

                                    if (properties.containsKey("r_object_type"))
                                    {
                                        string objType = properties.get("r_object_type").ToString();
                                        jsonObjOut.put("type", getContainerType(objType));
                                        jsonObjOut.put("isContainer", getIsContainer(objType));
                                    }
                                    else
                                    {
                                        // Entries without a type are still given the non-container
                                        // defaults, so each child carries type and isContainer.
                                        jsonObjOut.put("type", "General");
                                        jsonObjOut.put("isContainer", "false");
                                    }

                                    if (properties.containsKey("r_lock_owner"))
                                    {
                                        string checkedoutLockOwner = properties.get("r_lock_owner").ToString();
                                        jsonObjOut.put("isCheckedOutByCurrentUser", getCheckedoutCurrentUser(currentUser, checkedoutLockOwner));
                                        jsonObjOut.put("isCheckedOut", getCheckoutState(checkedoutLockOwner));
                                    }
                                    else
                                    {
                                        // Without a lock owner both flags are stored as "false"
                                        // rather than left out, unlike in parseJson.
                                        jsonObjOut.put("isCheckedOutByCurrentUser", "false");
                                        jsonObjOut.put("isCheckedOut", "false");
                                    }

                                    if (properties.containsKey("a_content_type"))
                                    {
                                        string resp = properties.get("a_content_type").ToString();
                                        string contentType = getContentType(resp, entryTitle);
                                        jsonObjOut.put("fileType", contentType);
                                    }
                                }
                            }

                            if (entry.containsKey("links"))
                            {
                                object links = entry.get("links");
                                // Stored even when no link matches, in which case serverPath is
                                // null in the output.
                                jsonObjOut.put("serverPath", getNodeLinkAsString(links, "edit"));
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

    /// <summary>
    /// Scans the links array in order and returns the href of the first object whose rel ends with
    /// rel, compared ordinally. If links is not an array or nothing matches, it returns null.
    /// Example: rel "edit" matches a link whose rel is exactly "edit".
    /// </summary>
    private static string getNodeLinkAsString(object links, string rel)
    {
        try
        {
            if (links is JSONArray)
            {
                JSONArray jsonLinksArray = (JSONArray)links;

                for (int i = 0; i < jsonLinksArray.size(); i++)
                {
                    if (jsonLinksArray.get(i) is JSONObject)
                    {
                        JSONObject link = (JSONObject)jsonLinksArray.get(i);
                        if (link.containsKey("rel") && link.get("rel").ToString().EndsWith(rel, StringComparison.Ordinal)
                            && link.containsKey("href"))
                        {
                            return link.get("href").ToString();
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

    /// <summary>
    /// Same scan, but the link's title must also end with title before its href is returned.
    /// </summary>
    private static string getNodeLinkAsString(object links, string rel, string title)
    {
        try
        {
            if (links is JSONArray)
            {
                JSONArray jsonLinksArray = (JSONArray)links;

                for (int i = 0; i < jsonLinksArray.size(); i++)
                {
                    if (jsonLinksArray.get(i) is JSONObject)
                    {
                        JSONObject link = (JSONObject)jsonLinksArray.get(i);
                        if (link.containsKey("rel") && link.get("rel").ToString().EndsWith(rel, StringComparison.Ordinal)
                            && link.containsKey("title") && link.get("title").ToString().EndsWith(title, StringComparison.Ordinal)
                            && link.containsKey("href"))
                        {
                            return link.get("href").ToString();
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
        // Exact, case-sensitive match on three type names; any other type, subtypes included,
        // gives "General". Example: "dm_document" gives "File".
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

    /// <summary>
    /// Only cabinets and folders are containers; every other type, dm_document included, gives
    /// "false".
    /// </summary>
    private static string getIsContainer(string objType)
    {
        string containerType = "false";
        if (objType.Equals("dm_cabinet") || objType.Equals("dm_folder"))
        {
            containerType = "true";
        }
        return containerType;
    }

    /// <summary>
    /// True only for a non-empty owner equal to currentUser. An empty owner gives false even if
    /// currentUser is empty too.
    /// </summary>
    private static string getCheckedoutCurrentUser(string currentUser, string checkedoutLockOwner)
    {
        if (checkedoutLockOwner.Length != 0 && checkedoutLockOwner.Equals(currentUser))
        {
            return "true";
        }
        return "false";
    }

    /// <summary>
    /// Any non-empty lock owner counts as checked out, whoever holds it.
    /// </summary>
    private static string getCheckoutState(string checkedoutLockOwner)
    {
        if (checkedoutLockOwner.Length != 0)
        {
            return "true";
        }
        return "false";
    }

    /// <summary>
    /// A non-empty type other than "unknown" is returned as it is. For "unknown" the extension
    /// after the last dot of the title is used instead, and every other case gives "General".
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
            // Requiring dotIndex > 0 makes a leading-dot name fall back. Example:
            // "report.final.docx" has its last dot at 12 and gives "docx"; ".profile" has its dot
            // at 0 and gives "General".
            if (dotIndex > 0)
            {
                return title.Substring(dotIndex + 1);
            }
        }

        return "General";
    }

    /// <summary>
    /// Joins the r_version_label array with commas, for example ["1.0","CURRENT"] becomes
    /// "1.0,CURRENT". If the value is not an array, the cast throws into the caller's catch, which
    /// ends that caller's loop.
    /// </summary>
    private static string getVersionLabel(object properties)
    {
        StringBuilder sb = new StringBuilder();
        JSONArray labels = (JSONArray)((JSONObject)properties).get("r_version_label");
        for (int i = 0; i < labels.size(); i++)
        {
            sb.Append(labels.get(i));
            // The comma goes only between items, so a single label has none and an empty array
            // gives "".
            if (i < labels.size() - 1)
            {
                sb.Append(",");
            }
        }
        return sb.ToString();
    }
}
