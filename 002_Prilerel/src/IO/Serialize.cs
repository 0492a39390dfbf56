//-----------------------------------------------------------------------------
// Serialize.cs
//-----------------------------------------------------------------------------
using System;
using System.Text;
using System.IO;
using System.Xml;
using Prilerel;
using Prilerel.Primitive;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Prilerel.IO
{
	/// <summary>
	/// A utility serialization class used to save/load objects
	/// </summary>
  public class Serialize
  {
    /// <summary>
    /// Builds the reader settings that every deserialize method here uses. DTD processing is
    /// prohibited, so input containing a DOCTYPE raises an XmlException. With no resolver set,
    /// external references are not resolved.
    /// </summary>
    static XmlReaderSettings SafeReaderSettings()
    {
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.DtdProcessing = DtdProcessing.Prohibit;
      settings.XmlResolver = null;
      return settings;
    }

    #region Memory IO

    /// <summary>
    /// Serializes with obj's runtime type, not a declared type, so a derived instance writes its
    /// own members; a null obj throws at GetType. Output builds up in a StringBuilder pre-sized to
    /// 32000 characters, and the text is read before the writer is disposed.
    /// </summary>
    static public string SerializeXML( object obj )
    {
      StringBuilder stringBuilder = new StringBuilder( 32000 );
      StringWriter stringWriter = new StringWriter( stringBuilder );
      XmlSerializer xmlSerializer = new XmlSerializer( obj.GetType() );

      xmlSerializer.Serialize( stringWriter, obj );

      string retValue = stringBuilder.ToString();

      stringWriter.Dispose();

      return retValue;
    }

    /// <summary>
    /// Returns null for null or empty input rather than handing it to the serializer. Otherwise
    /// type must match the root element the XML was written with, or Deserialize throws.
    /// </summary>
    static public object DeserializeXML( string xmlString, System.Type type )
    {
      if ( xmlString == null || xmlString == "" )
        return null;

      XmlSerializer xmlSerializer = new XmlSerializer( type );
      StringReader stringReader = new StringReader( xmlString );

      object retObj = xmlSerializer.Deserialize( XmlReader.Create( stringReader, SafeReaderSettings() ) );
      stringReader.Dispose();

      return retObj;
    }

    #endregion

    #region File IO

    /// <summary>
    /// The StreamWriter creates fileName, or overwrites it if it exists, before anything is
    /// written.
    /// </summary>
    static public void SerializeXMLFile( string fileName, object obj )
    {
      TextWriter writer = new StreamWriter( fileName );
      XmlSerializer serializer = new XmlSerializer( obj.GetType() );

      serializer.Serialize( writer, obj );
      writer.Flush();
      writer.Close();
      writer.Dispose();
    }

    /// <summary>
    /// Closing the writer also closes the caller's stream, so nothing more can be written to it
    /// after this returns.
    /// </summary>
    static public void SerializeXMLStream( Stream stream, object obj )
    {
      TextWriter writer = new StreamWriter( stream );
      XmlSerializer serializer = new XmlSerializer( obj.GetType() );

      serializer.Serialize( writer, obj );
      writer.Flush();
      writer.Close();
      writer.Dispose();
    }

    /// <summary>
    /// Opens the file read-only with FileShare.Read, so other readers may hold it open at the same
    /// time; a missing file throws FileNotFoundException.
    /// </summary>
    static public object DeserializeXMLFile( string fileName, System.Type type )
    {
      // Content paths are written with backslashes; this OS separates folders with '/'.
      FileStream file = new FileStream( fileName.Replace( '\\', Path.DirectorySeparatorChar ), FileMode.Open, FileAccess.Read, FileShare.Read );
      XmlSerializer serializer = new XmlSerializer( type );
      object instance = serializer.Deserialize( XmlReader.Create( file, SafeReaderSettings() ) );

      file.Close();
      file.Dispose();

      return instance;
    }

    /// <summary>
    /// Closes and disposes the caller's stream after reading, so the caller must not use it again.
    /// </summary>
    static public object DeserializeXMLStream( Stream stream, System.Type type )
    {
      XmlSerializer serializer = new XmlSerializer( type );
      object instance = serializer.Deserialize( XmlReader.Create( stream, SafeReaderSettings() ) );

      stream.Close();
      stream.Dispose();

      return instance;
    }

    #endregion
	}
}
