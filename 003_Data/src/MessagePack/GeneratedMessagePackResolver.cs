/*
 * Supplies MessagePack formatters for the message, DTO and geometry types listed in the lookup
 * table. Each formatter encodes an object as a fixed-position array in which an element's index
 * identifies its field. A caller asks the single Instance for a formatter of T. The per-T cache
 * then asks the helper, which maps the exact Type to a number and builds one formatter, or yields
 * null so that another resolver can answer. Each formatter writes nil for a null reference,
 * otherwise an array header followed by its fields. It reads them back by index, skipping extra
 * elements and bounding nesting through options.Security.
 */
using System;
using MessagePack;
using System.Collections.Generic;

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

// ReSharper disable once CheckNamespace
namespace MessagePack {

  /// <summary>
  /// Answers formatter requests only for the twenty-four types keyed in the helper's lookup. Any
  /// other type gets null, including base or derived types of those listed and other collection
  /// shapes of them.
  /// </summary>
  internal class GeneratedMessagePackResolver : global::MessagePack.IFormatterResolver
  {
      /// <summary>
      /// The constructor is private, so this is the only instance. It holds no state: all caching
      /// lives in the static FormatterCache&lt;T&gt; classes, so every caller shares the same
      /// formatter objects.
      /// </summary>
      public static readonly global::MessagePack.IFormatterResolver Instance = new GeneratedMessagePackResolver();

      GeneratedMessagePackResolver()
      {
      }

      // ReSharper disable once RedundantTypeArgumentsOfMethod
      public global::MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>()
      {
          // Reading the static field runs FormatterCache<T>'s static constructor on first use for
          // each T, so the lookup and formatter construction happen once per type. Later calls are
          // a plain field read. A null result tells the caller's resolver chain that this resolver
          // does not handle T.
          return FormatterCache<T>.Formatter;
      }

      /// <summary>
      /// Each closed type FormatterCache&lt;T&gt; has its own static Formatter slot. The runtime
      /// runs each static constructor once and makes other threads wait until it finishes, so no
      /// lock is needed here.
      /// </summary>
      static class FormatterCache<T>
      {
          /// <summary>
          /// Stays null when the helper does not know T, because the static constructor assigns it
          /// only on a hit.
          /// </summary>
          public static readonly global::MessagePack.Formatters.IMessagePackFormatter<T> Formatter;

          static FormatterCache()
          {
              // The lookup uses the exact Type object. For example, typeof(List<Body>) hits key 3,
              // while typeof(IList<Body>) or typeof(Body[]) misses and leaves Formatter null.
              var f = global::MessagePack.GeneratedMessagePackResolver.GeneratedMessagePackResolverGetFormatterHelper.GetFormatter(typeof(T));
              if (f != null)
              {
                  // The cast holds because each switch case in the helper builds a formatter for
                  // exactly the type keyed to that number. If a number in the lookup pointed at
                  // the wrong case, this cast would throw inside a static constructor. Every later
                  // access for that T would then fail with a TypeInitializationException.
                  Formatter = (global::MessagePack.Formatters.IMessagePackFormatter<T>)f;
              }
          }
      }

      /// <summary>
      /// Maps a Type to a formatter in two steps: the dictionary gives a small integer, then a
      /// switch constructs the matching formatter. Adding a type therefore needs a new dictionary
      /// entry and a new case with the same number.
      /// </summary>
      private static class GeneratedMessagePackResolverGetFormatterHelper
      {
          /// <summary>
          /// Filled once in the static constructor and only read afterwards, so concurrent
          /// TryGetValue calls from different FormatterCache&lt;T&gt; initialisations never overlap
          /// with a write.
          /// </summary>
          static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

          static GeneratedMessagePackResolverGetFormatterHelper()
          {
              // The capacity of 24 equals the entry count, keys 0 to 23, so the dictionary is not
              // resized while being filled. These numbers link this table to the switch below and
              // never appear in serialized data.
              lookup = new global::System.Collections.Generic.Dictionary<Type, int>(24)
              {
                  {typeof(global::Data.Geometry.Quaternion[]), 0 },
                  {typeof(global::Data.Geometry.Vector3d[]), 1 },
                  {typeof(global::System.Collections.Generic.List<int[]>), 2 },
                  {typeof(global::System.Collections.Generic.List<global::Data.DTO.Body>), 3 },
                  {typeof(global::System.Collections.Generic.List<global::Data.Geometry.Color>), 4 },
                  {typeof(global::System.Collections.Generic.List<global::Data.Geometry.Vector3d>), 5 },
                  {typeof(global::Data.ClientType), 6 },
                  {typeof(global::Data.DTO.Enum.OBJECT_ACTION_STATE), 7 },
                  {typeof(global::Data.Message), 8 },
                  {typeof(global::Data.DTO.Body), 9 },
                  {typeof(global::Data.DTO.FrameDataDTO), 10 },
                  {typeof(global::Data.DTO.FrameDataUnityDTO), 11 },
                  {typeof(global::Data.DTO.GrasshopperInputData), 12 },
                  {typeof(global::Data.DTO.GrasshopperOutputData), 13 },
                  {typeof(global::Data.DTO.PythonInputData), 14 },
                  {typeof(global::Data.DTO.PythonOutputData), 15 },
                  {typeof(global::Data.DTO.UnityOutputData), 16 },
                  {typeof(global::Data.Geometry.Color), 17 },
                  {typeof(global::Data.Geometry.Line), 18 },
                  {typeof(global::Data.Geometry.Mesh), 19 },
                  {typeof(global::Data.Geometry.Quaternion), 20 },
                  {typeof(global::Data.Geometry.Vector2d), 21 },
                  {typeof(global::Data.Geometry.Vector3d), 22 },
                  {typeof(global::Data.Messages.IdentifyClientMessage), 23 },
              };
          }

          /// <summary>
          /// Returns a new formatter object for a known type, or null for any other. Its only
          /// caller is FormatterCache&lt;T&gt;'s static constructor, so each formatter is built at
          /// most once per T for the life of the process.
          /// </summary>
          internal static object GetFormatter(Type t)
          {
              int key;
              // Types with no entry return null before the switch. For example, string, float[]
              // and int[] end here, so formatters for those must come from other resolvers
              // combined into options.Resolver.
              if (!lookup.TryGetValue(t, out key)) return null;

              switch (key)
              {
                  // The library's ArrayFormatter writes an array header with the element count,
                  // then fetches the Quaternion element formatter from options.Resolver. That
                  // reaches QuaternionFormatter below when this resolver is part of that chain.
                  case 0: return new global::MessagePack.Formatters.ArrayFormatter<global::Data.Geometry.Quaternion>();
                  case 1: return new global::MessagePack.Formatters.ArrayFormatter<global::Data.Geometry.Vector3d>();
                  // Serves the Faces list of Mesh. Each int[] element is looked up through
                  // options.Resolver, because this resolver has no entry for int[] itself.
                  case 2: return new global::MessagePack.Formatters.ListFormatter<int[]>();
                  case 3: return new global::MessagePack.Formatters.ListFormatter<global::Data.DTO.Body>();
                  case 4: return new global::MessagePack.Formatters.ListFormatter<global::Data.Geometry.Color>();
                  case 5: return new global::MessagePack.Formatters.ListFormatter<global::Data.Geometry.Vector3d>();
                  // The two enum types get their own integer formatters, defined further down,
                  // rather than a library enum formatter. Both enums therefore travel as their
                  // Int32 value.
                  case 6: return new global::MessagePack.GeneratedMessagePackResolver.Data.ClientTypeFormatter();
                  case 7: return new global::MessagePack.GeneratedMessagePackResolver.Data.DTO.Enum.OBJECT_ACTION_STATEFormatter();
                  // Cases 8 to 23 build the formatters nested under the Data class below. Their
                  // class paths mirror each target type's namespace path, with the formatter name
                  // being the type name plus Formatter.
                  case 8: return new global::MessagePack.GeneratedMessagePackResolver.Data.MessageFormatter();
                  case 9: return new global::MessagePack.GeneratedMessagePackResolver.Data.DTO.BodyFormatter();
                  case 10: return new global::MessagePack.GeneratedMessagePackResolver.Data.DTO.FrameDataDTOFormatter();
                  case 11: return new global::MessagePack.GeneratedMessagePackResolver.Data.DTO.FrameDataUnityDTOFormatter();
                  case 12: return new global::MessagePack.GeneratedMessagePackResolver.Data.DTO.GrasshopperInputDataFormatter();
                  case 13: return new global::MessagePack.GeneratedMessagePackResolver.Data.DTO.GrasshopperOutputDataFormatter();
                  case 14: return new global::MessagePack.GeneratedMessagePackResolver.Data.DTO.PythonInputDataFormatter();
                  case 15: return new global::MessagePack.GeneratedMessagePackResolver.Data.DTO.PythonOutputDataFormatter();
                  case 16: return new global::MessagePack.GeneratedMessagePackResolver.Data.DTO.UnityOutputDataFormatter();
                  case 17: return new global::MessagePack.GeneratedMessagePackResolver.Data.Geometry.ColorFormatter();
                  case 18: return new global::MessagePack.GeneratedMessagePackResolver.Data.Geometry.LineFormatter();
                  case 19: return new global::MessagePack.GeneratedMessagePackResolver.Data.Geometry.MeshFormatter();
                  case 20: return new global::MessagePack.GeneratedMessagePackResolver.Data.Geometry.QuaternionFormatter();
                  case 21: return new global::MessagePack.GeneratedMessagePackResolver.Data.Geometry.Vector2dFormatter();
                  case 22: return new global::MessagePack.GeneratedMessagePackResolver.Data.Geometry.Vector3dFormatter();
                  case 23: return new global::MessagePack.GeneratedMessagePackResolver.Data.Messages.IdentifyClientMessageFormatter();
                  // Reached only if the lookup holds a number that has no case here. With the
                  // table as written, every key from 0 to 23 has a case, so this never runs.
                  default: return null;
              }
          }
      }

      /// <summary>
      /// Inside GeneratedMessagePackResolver, the simple name Data resolves to this nested class.
      /// That is why every target type is written with the global:: prefix to reach the Data
      /// namespace instead.
      /// </summary>
      internal class Data
      {
          /// <summary>
          /// Encodes Message as the two-element array [Name, Body], with Name as a MessagePack
          /// string and Body as a raw binary token.
          /// </summary>
          internal sealed class MessageFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.Message>
          {

              public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.Message value, global::MessagePack.MessagePackSerializerOptions options)
              {
                  // A null Message becomes a single nil token, which Deserialize turns back into
                  // null through TryReadNil, so null round-trips.
                  if (value == null) 
                  {
                      writer.WriteNil();
                      return;
                  }

                  // The resolver comes from options rather than Instance, so nested formatters
                  // come from whatever composite resolver the caller configured. The string
                  // formatter, which this resolver lacks, is found there.
                  IFormatterResolver formatterResolver = options.Resolver;
                  // The header count must equal the number of values written after it. A reader
                  // trusts this count, so writing a third value without raising it would misalign
                  // every later item in the enclosing stream.
                  writer.WriteArrayHeader(2);
                  formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Name, options);
                  // Writes the byte array directly as one binary token, without a resolved
                  // formatter, so Deserialize reads it with ReadBytes rather than an array
                  // formatter.
                  writer.Write(value.Body);
              }

              public global::Data.Message Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
              {
                  // TryReadNil consumes the token only when it is nil. For any other value, the
                  // reader is still positioned on the array header that ReadArrayHeader reads
                  // next.
                  if (reader.TryReadNil())
                  {

                      return null;
                  }

                  // DepthStep raises reader.Depth and throws once it exceeds the limit set in
                  // options.Security, which bounds recursion on deeply nested input. The matching
                  // reader.Depth-- before returning keeps the count balanced for sibling values.
                  options.Security.DepthStep(ref reader);
                  var formatterResolver = options.Resolver;
                  // ReadArrayHeader throws if the token is not an array. A map-keyed encoding of
                  // the same object therefore fails here instead of being read.
                  var length = reader.ReadArrayHeader();
                  // The result starts from the parameterless constructor, so any field missing
                  // from a short array keeps whatever value that constructor gives it.
                  var ____result = new global::Data.Message();

                  // The element index is the field key: index 0 is Name and index 1 is Body. A
                  // three-element array has its third item skipped, and a one-element array leaves
                  // Body unassigned.
                  for (int i = 0; i < length; i++)
                  {
                      switch (i)
                      {
                          case 0:
                              ____result.Name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                              break;
                          case 1:
                              // ReadBytes yields a nullable byte sequence.
                              // GetArrayFromNullableSequence copies it into a new array and gives
                              // null when the token was nil.
                              ____result.Body = global::MessagePack.Internal.CodeGenHelpers.GetArrayFromNullableSequence(reader.ReadBytes());
                              break;
                          default:
                              // Skip consumes one whole value, including any nested arrays or
                              // maps, so the reader stays aligned on the next element.
                              reader.Skip();
                              break;
                      }
                  }

                  // Undoes the DepthStep above, so objects read later at the same level are
                  // measured from the same starting depth.
                  reader.Depth--;
                  return ____result;
              }
          }

          internal class DTO
          {
              /// <summary>
              /// Writes Body as a 16-element array. The index order here is the contract shared
              /// with Deserialize below and with any program reading these arrays, so reordering
              /// fields or inserting one mid-array changes the meaning of existing data. New fields
              /// belong at the end.
              /// </summary>
              internal sealed class BodyFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.DTO.Body>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.DTO.Body value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      // Sixteen matches the sixteen values written below, from index 0 (Id) to
                      // index 15 (GlobalRootOrientation).
                      writer.WriteArrayHeader(16);
                      // Id and Confidence are written with writer.Write directly, while strings,
                      // vectors and arrays go through resolved formatters. A null Position or
                      // Keypoints is written as nil by its formatter, so the element count stays
                      // sixteen.
                      writer.Write(value.Id);
                      formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.UniqueObjectId, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.DTO.Enum.OBJECT_ACTION_STATE>().Serialize(ref writer, value.ActionState, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.Position, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.Velocity, options);
                      // This resolver has no lookup entry for float[], so options.Resolver must
                      // supply one from another resolver. Otherwise GetFormatterWithVerify throws
                      // when this line runs, and the same applies to KeypointConfidence below.
                      formatterResolver.GetFormatterWithVerify<float[]>().Serialize(ref writer, value.PositionCovariance, options);
                      writer.Write(value.Confidence);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.HeadPosition, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.Dimensions, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d[]>().Serialize(ref writer, value.BoundingBox, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d[]>().Serialize(ref writer, value.HeadBoundingBox, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d[]>().Serialize(ref writer, value.Keypoints, options);
                      formatterResolver.GetFormatterWithVerify<float[]>().Serialize(ref writer, value.KeypointConfidence, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d[]>().Serialize(ref writer, value.LocalPositionPerJoint, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion[]>().Serialize(ref writer, value.LocalOrientationPerJoint, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Serialize(ref writer, value.GlobalRootOrientation, options);
                  }

                  public global::Data.DTO.Body Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      // A Body is normally read from a List<Body> inside a frame. Reading a frame
                      // with bodies therefore passes through at least three DepthStep calls: the
                      // frame, then each Body, then each Vector3d or Quaternion inside it.
                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      // Fields absent from a short array keep what the parameterless Body
                      // constructor sets. For example, a 6-element array assigns only indices 0 to
                      // 5, leaving Confidence and every later field untouched.
                      var ____result = new global::Data.DTO.Body();

                      // Cases 0 to 15 must stay in step with the write order in Serialize above. A
                      // 17-element array from a sender with one extra trailing field reaches the
                      // default branch at index 16, which skips it.
                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  // ReadInt32 accepts any integer encoding that fits in an Int32
                                  // and throws for other tokens. A nil or a float at index 0
                                  // therefore aborts the whole Body read.
                                  ____result.Id = reader.ReadInt32();
                                  break;
                              case 1:
                                  ____result.UniqueObjectId = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                  break;
                              case 2:
                                  // Goes through OBJECT_ACTION_STATEFormatter, which has no nil
                                  // handling, so this element must be an integer token.
                                  ____result.ActionState = formatterResolver.GetFormatterWithVerify<global::Data.DTO.Enum.OBJECT_ACTION_STATE>().Deserialize(ref reader, options);
                                  break;
                              case 3:
                                  ____result.Position = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              case 4:
                                  ____result.Velocity = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              case 5:
                                  ____result.PositionCovariance = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                                  break;
                              case 6:
                                  ____result.Confidence = reader.ReadSingle();
                                  break;
                              case 7:
                                  ____result.HeadPosition = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              case 8:
                                  ____result.Dimensions = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              case 9:
                                  ____result.BoundingBox = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d[]>().Deserialize(ref reader, options);
                                  break;
                              case 10:
                                  ____result.HeadBoundingBox = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d[]>().Deserialize(ref reader, options);
                                  break;
                              case 11:
                                  ____result.Keypoints = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d[]>().Deserialize(ref reader, options);
                                  break;
                              case 12:
                                  ____result.KeypointConfidence = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                                  break;
                              case 13:
                                  ____result.LocalPositionPerJoint = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d[]>().Deserialize(ref reader, options);
                                  break;
                              case 14:
                                  ____result.LocalOrientationPerJoint = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion[]>().Deserialize(ref reader, options);
                                  break;
                              case 15:
                                  ____result.GlobalRootOrientation = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      // Restores the depth raised at the top, so the list formatter reading the
                      // next Body starts from the same level.
                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Encodes a frame as [Timestamp, Bodies]. Bodies is a List&lt;Body&gt; written by
              /// the library ListFormatter, which calls BodyFormatter for each element.
              /// </summary>
              internal sealed class FrameDataDTOFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.DTO.FrameDataDTO>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.DTO.FrameDataDTO value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      writer.WriteArrayHeader(2);
                      // Timestamp is read back with ReadUInt64 below, so the value on the wire
                      // must be an integer in the UInt64 range for Deserialize to accept it.
                      writer.Write(value.Timestamp);
                      formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.DTO.Body>>().Serialize(ref writer, value.Bodies, options);
                  }

                  public global::Data.DTO.FrameDataDTO Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      // An empty array (length 0) yields a frame with the constructor's Timestamp
                      // and Bodies, because the loop body never runs.
                      var ____result = new global::Data.DTO.FrameDataDTO();

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  ____result.Timestamp = reader.ReadUInt64();
                                  break;
                              case 1:
                                  // A nil element here gives a null Bodies list rather than an
                                  // empty one, because the list formatter returns null for nil.
                                  ____result.Bodies = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.DTO.Body>>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Extends the frame layout to five slots. Indices 0 and 1 match FrameDataDTO
              /// (Timestamp, Bodies), then come 2 Mesh, 3 RCSLocation and 4 RCSOrientation. Because
              /// the first two positions agree, FrameDataDTOFormatter reading this data would take
              /// Timestamp and Bodies and skip the other three.
              /// </summary>
              internal sealed class FrameDataUnityDTOFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.DTO.FrameDataUnityDTO>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.DTO.FrameDataUnityDTO value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      // Five values follow. Mesh goes through MeshFormatter, which nests three
                      // more lists, so a frame with a mesh adds further DepthStep levels beyond
                      // the bodies.
                      writer.WriteArrayHeader(5);
                      writer.Write(value.Timestamp);
                      formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.DTO.Body>>().Serialize(ref writer, value.Bodies, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Mesh>().Serialize(ref writer, value.Mesh, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.RCSLocation, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Serialize(ref writer, value.RCSOrientation, options);
                  }

                  public global::Data.DTO.FrameDataUnityDTO Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      var ____result = new global::Data.DTO.FrameDataUnityDTO();

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  ____result.Timestamp = reader.ReadUInt64();
                                  break;
                              case 1:
                                  ____result.Bodies = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.DTO.Body>>().Deserialize(ref reader, options);
                                  break;
                              case 2:
                                  // A nil element returns a null Mesh. A short Mesh array still
                                  // builds a Mesh, with null passed for the missing lists.
                                  ____result.Mesh = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Mesh>().Deserialize(ref reader, options);
                                  break;
                              case 3:
                                  ____result.RCSLocation = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              case 4:
                                  ____result.RCSOrientation = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Layout is [Timestamp, Bodies, PyMessage, RCSLocation, RCSOrientation]. PyMessage
              /// sits at index 2, where FrameDataUnityDTO keeps its Mesh, so these two five-element
              /// shapes are not interchangeable.
              /// </summary>
              internal sealed class GrasshopperInputDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.DTO.GrasshopperInputData>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.DTO.GrasshopperInputData value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      writer.WriteArrayHeader(5);
                      writer.Write(value.Timestamp);
                      formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.DTO.Body>>().Serialize(ref writer, value.Bodies, options);
                      formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.PyMessage, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.RCSLocation, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Serialize(ref writer, value.RCSOrientation, options);
                  }

                  public global::Data.DTO.GrasshopperInputData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      // Starts from the parameterless constructor like the other DTOs, so a
                      // two-element array yields an object with only Timestamp and Bodies read
                      // from the wire.
                      var ____result = new global::Data.DTO.GrasshopperInputData();

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  ____result.Timestamp = reader.ReadUInt64();
                                  break;
                              case 1:
                                  ____result.Bodies = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.DTO.Body>>().Deserialize(ref reader, options);
                                  break;
                              case 2:
                                  ____result.PyMessage = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                  break;
                              case 3:
                                  ____result.RCSLocation = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              case 4:
                                  ____result.RCSOrientation = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Layout is [Timestamp, Mesh, Message], three elements with the mesh before the
              /// text.
              /// </summary>
              internal sealed class GrasshopperOutputDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.DTO.GrasshopperOutputData>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.DTO.GrasshopperOutputData value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      writer.WriteArrayHeader(3);
                      writer.Write(value.Timestamp);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Mesh>().Serialize(ref writer, value.Mesh, options);
                      formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Message, options);
                  }

                  public global::Data.DTO.GrasshopperOutputData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      // A two-element array leaves Message at the constructor's default, and a
                      // four-element array has its fourth item skipped.
                      var ____result = new global::Data.DTO.GrasshopperOutputData();

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  ____result.Timestamp = reader.ReadUInt64();
                                  break;
                              case 1:
                                  ____result.Mesh = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Mesh>().Deserialize(ref reader, options);
                                  break;
                              case 2:
                                  ____result.Message = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Layout is [Timestamp, RCSLocation, RCSOrientation, Bodies, Image]. Here the pose
              /// precedes Bodies, whereas the other input types keep Bodies at index 1, so each
              /// type's case numbers have to be read from its own formatter.
              /// </summary>
              internal sealed class PythonInputDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.DTO.PythonInputData>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.DTO.PythonInputData value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      writer.WriteArrayHeader(5);
                      writer.Write(value.Timestamp);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.RCSLocation, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Serialize(ref writer, value.RCSOrientation, options);
                      formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.DTO.Body>>().Serialize(ref writer, value.Bodies, options);
                      // Image is written as one binary token, like Message.Body, not as an array
                      // of integers, so the image bytes form a single contiguous value on the
                      // wire.
                      writer.Write(value.Image);
                  }

                  public global::Data.DTO.PythonInputData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      var ____result = new global::Data.DTO.PythonInputData();

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  ____result.Timestamp = reader.ReadUInt64();
                                  break;
                              case 1:
                                  ____result.RCSLocation = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              case 2:
                                  ____result.RCSOrientation = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Deserialize(ref reader, options);
                                  break;
                              case 3:
                                  ____result.Bodies = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.DTO.Body>>().Deserialize(ref reader, options);
                                  break;
                              case 4:
                                  // Copies the binary payload into a fresh byte array, and nil
                                  // gives a null Image.
                                  ____result.Image = global::MessagePack.Internal.CodeGenHelpers.GetArrayFromNullableSequence(reader.ReadBytes());
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Layout is [Timestamp, Message], with a string at index 1.
              /// </summary>
              internal sealed class PythonOutputDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.DTO.PythonOutputData>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.DTO.PythonOutputData value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      writer.WriteArrayHeader(2);
                      writer.Write(value.Timestamp);
                      formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Message, options);
                  }

                  public global::Data.DTO.PythonOutputData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      var ____result = new global::Data.DTO.PythonOutputData();

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  ____result.Timestamp = reader.ReadUInt64();
                                  break;
                              case 1:
                                  ____result.Message = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Carries only the pose, [RCSLocation, RCSOrientation], with no timestamp, so index
              /// 0 is a Vector3d array rather than an integer.
              /// </summary>
              internal sealed class UnityOutputDataFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.DTO.UnityOutputData>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.DTO.UnityOutputData value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      writer.WriteArrayHeader(2);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.RCSLocation, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Serialize(ref writer, value.RCSOrientation, options);
                  }

                  public global::Data.DTO.UnityOutputData Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      var ____result = new global::Data.DTO.UnityOutputData();

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              // Index 0 must be a Vector3d here. A [Timestamp, ...] array handed
                              // to this formatter fails at once, because Vector3dFormatter's
                              // ReadArrayHeader meets an integer.
                              case 0:
                                  ____result.RCSLocation = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              case 1:
                                  ____result.RCSOrientation = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Quaternion>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Mirrors the Data.DTO.Enum namespace, so OBJECT_ACTION_STATEFormatter's path
              /// matches its target type's path.
              /// </summary>
              internal class Enum
              {
                  /// <summary>
                  /// Writes the enum as its Int32 value, with no array wrapper and no nil check,
                  /// since an enum value cannot be null. Deserialize likewise takes no DepthStep
                  /// because nothing is nested.
                  /// </summary>
                  internal sealed class OBJECT_ACTION_STATEFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.DTO.Enum.OBJECT_ACTION_STATE>
                  {

                      public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.DTO.Enum.OBJECT_ACTION_STATE value, global::MessagePack.MessagePackSerializerOptions options)
                      {
                          // The wire carries only the number. Renumbering enum members changes the
                          // meaning of stored or in-flight data, while renaming them does not.
                          writer.Write((Int32)value);
                      }

                      public global::Data.DTO.Enum.OBJECT_ACTION_STATE Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                      {
                          // The cast does not check that the integer names a defined member. For
                          // example, reading 99 yields an OBJECT_ACTION_STATE holding 99 when no
                          // member has that value.
                          return (global::Data.DTO.Enum.OBJECT_ACTION_STATE)reader.ReadInt32();
                      }
                  }
              }
          }

          /// <summary>
          /// These formatters build their objects through constructors. Each reads the array into
          /// locals first and constructs the object only after the loop, since the values are
          /// passed as constructor arguments.
          /// </summary>
          internal class Geometry
          {
              /// <summary>
              /// Encodes Color as the four floats [R, G, B, A], in that order.
              /// </summary>
              internal sealed class ColorFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.Geometry.Color>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.Geometry.Color value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      writer.WriteArrayHeader(4);
                      writer.Write(value.R);
                      writer.Write(value.G);
                      writer.Write(value.B);
                      writer.Write(value.A);
                  }

                  public global::Data.Geometry.Color Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var length = reader.ReadArrayHeader();
                      // Each component starts at 0, so a short array such as [1, 0.5] builds the
                      // Color with arguments (1, 0.5, 0, 0), leaving the slot Serialize fills from
                      // A at 0.
                      var tmp0 = default(float);
                      var tmp1 = default(float);
                      var tmp2 = default(float);
                      var tmp3 = default(float);

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  tmp0 = reader.ReadSingle();
                                  break;
                              case 1:
                                  tmp1 = reader.ReadSingle();
                                  break;
                              case 2:
                                  tmp2 = reader.ReadSingle();
                                  break;
                              case 3:
                                  tmp3 = reader.ReadSingle();
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      // Built after the loop because the values arrive as constructor arguments.
                      // Elements beyond index 3 were already skipped and do not reach the
                      // constructor.
                      var ____result = new global::Data.Geometry.Color(tmp0, tmp1, tmp2, tmp3);

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Encodes Line as [Start, End], each a nested Vector3d array, so reading one Line
              /// uses two depth levels.
              /// </summary>
              internal sealed class LineFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.Geometry.Line>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.Geometry.Line value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      writer.WriteArrayHeader(2);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.Start, options);
                      formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Serialize(ref writer, value.End, options);
                  }

                  public global::Data.Geometry.Line Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      // Both endpoints start as null. A one-element array therefore constructs a
                      // Line whose second argument is null, and a nil element does the same for
                      // that endpoint.
                      var tmp0 = default(global::Data.Geometry.Vector3d);
                      var tmp1 = default(global::Data.Geometry.Vector3d);

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  tmp0 = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              case 1:
                                  tmp1 = formatterResolver.GetFormatterWithVerify<global::Data.Geometry.Vector3d>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      var ____result = new global::Data.Geometry.Line(tmp0, tmp1);

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Encodes Mesh as [Vertices, Faces, Colors]: a list of Vector3d, a list of int
              /// arrays and a list of Color.
              /// </summary>
              internal sealed class MeshFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.Geometry.Mesh>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.Geometry.Mesh value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      writer.WriteArrayHeader(3);
                      formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.Geometry.Vector3d>>().Serialize(ref writer, value.Vertices, options);
                      // The three lists are written independently, each with its own count, and
                      // any relation between face indices and the vertex list is left to the Mesh
                      // type.
                      formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<int[]>>().Serialize(ref writer, value.Faces, options);
                      formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.Geometry.Color>>().Serialize(ref writer, value.Colors, options);
                  }

                  public global::Data.Geometry.Mesh Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      // All three lists start null, so a missing or nil element passes null to the
                      // Mesh constructor. For example, a two-element array gives a null third
                      // argument for Colors.
                      var tmp0 = default(global::System.Collections.Generic.List<global::Data.Geometry.Vector3d>);
                      var tmp1 = default(global::System.Collections.Generic.List<int[]>);
                      var tmp2 = default(global::System.Collections.Generic.List<global::Data.Geometry.Color>);

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  tmp0 = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.Geometry.Vector3d>>().Deserialize(ref reader, options);
                                  break;
                              case 1:
                                  tmp1 = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<int[]>>().Deserialize(ref reader, options);
                                  break;
                              case 2:
                                  tmp2 = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Data.Geometry.Color>>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      var ____result = new global::Data.Geometry.Mesh(tmp0, tmp1, tmp2);

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Encodes Quaternion as [X, Y, Z, W], with W last.
              /// </summary>
              internal sealed class QuaternionFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.Geometry.Quaternion>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.Geometry.Quaternion value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      writer.WriteArrayHeader(4);
                      writer.Write(value.X);
                      writer.Write(value.Y);
                      writer.Write(value.Z);
                      writer.Write(value.W);
                  }

                  public global::Data.Geometry.Quaternion Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var length = reader.ReadArrayHeader();
                      // Missing components stay 0, so a three-element array leaves the fourth
                      // constructor argument, the slot Serialize fills from W, at 0.
                      var tmp0 = default(float);
                      var tmp1 = default(float);
                      var tmp2 = default(float);
                      var tmp3 = default(float);

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  tmp0 = reader.ReadSingle();
                                  break;
                              case 1:
                                  tmp1 = reader.ReadSingle();
                                  break;
                              case 2:
                                  tmp2 = reader.ReadSingle();
                                  break;
                              case 3:
                                  tmp3 = reader.ReadSingle();
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      var ____result = new global::Data.Geometry.Quaternion(tmp0, tmp1, tmp2, tmp3);

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Encodes Vector2d as the pair [X, Y].
              /// </summary>
              internal sealed class Vector2dFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.Geometry.Vector2d>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.Geometry.Vector2d value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      writer.WriteArrayHeader(2);
                      writer.Write(value.X);
                      writer.Write(value.Y);
                  }

                  public global::Data.Geometry.Vector2d Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var length = reader.ReadArrayHeader();
                      // A one-element array leaves the second value at 0. For example, [3.5]
                      // builds the Vector2d with arguments (3.5, 0).
                      var tmp0 = default(float);
                      var tmp1 = default(float);

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  tmp0 = reader.ReadSingle();
                                  break;
                              case 1:
                                  tmp1 = reader.ReadSingle();
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      var ____result = new global::Data.Geometry.Vector2d(tmp0, tmp1);

                      reader.Depth--;
                      return ____result;
                  }
              }

              /// <summary>
              /// Encodes Vector3d as [X, Y, Z]. It is the innermost value reached from Body, Line,
              /// Mesh and the frame and pose types.
              /// </summary>
              internal sealed class Vector3dFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.Geometry.Vector3d>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.Geometry.Vector3d value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      writer.WriteArrayHeader(3);
                      writer.Write(value.X);
                      writer.Write(value.Y);
                      writer.Write(value.Z);
                  }

                  public global::Data.Geometry.Vector3d Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var length = reader.ReadArrayHeader();
                      // Absent components become 0. For example, [1, 2] builds the vector with
                      // arguments (1, 2, 0), while [1, 2, 3, 4] skips the 4 and builds it with (1,
                      // 2, 3).
                      var tmp0 = default(float);
                      var tmp1 = default(float);
                      var tmp2 = default(float);

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  tmp0 = reader.ReadSingle();
                                  break;
                              case 1:
                                  tmp1 = reader.ReadSingle();
                                  break;
                              case 2:
                                  tmp2 = reader.ReadSingle();
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      var ____result = new global::Data.Geometry.Vector3d(tmp0, tmp1, tmp2);

                      reader.Depth--;
                      return ____result;
                  }
              }
          }

          internal class Messages
          {
              /// <summary>
              /// Wraps the single ClientType in a one-element array, so the message on the wire is
              /// an array holding one integer rather than a bare integer.
              /// </summary>
              internal sealed class IdentifyClientMessageFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.Messages.IdentifyClientMessage>
              {

                  public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.Messages.IdentifyClientMessage value, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (value == null) 
                      {
                          writer.WriteNil();
                          return;
                      }

                      IFormatterResolver formatterResolver = options.Resolver;
                      writer.WriteArrayHeader(1);
                      // Resolves through options.Resolver to ClientTypeFormatter, which writes the
                      // enum as an Int32.
                      formatterResolver.GetFormatterWithVerify<global::Data.ClientType>().Serialize(ref writer, value.ClientType, options);
                  }

                  public global::Data.Messages.IdentifyClientMessage Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
                  {
                      if (reader.TryReadNil())
                      {

                          return null;
                      }

                      options.Security.DepthStep(ref reader);
                      var formatterResolver = options.Resolver;
                      var length = reader.ReadArrayHeader();
                      var ____result = new global::Data.Messages.IdentifyClientMessage();

                      for (int i = 0; i < length; i++)
                      {
                          switch (i)
                          {
                              case 0:
                                  // An empty array leaves ClientType at whatever
                                  // IdentifyClientMessage's constructor sets, which cannot be told
                                  // apart from a sender that wrote that same value.
                                  ____result.ClientType = formatterResolver.GetFormatterWithVerify<global::Data.ClientType>().Deserialize(ref reader, options);
                                  break;
                              default:
                                  reader.Skip();
                                  break;
                          }
                      }

                      reader.Depth--;
                      return ____result;
                  }
              }
          }

          /// <summary>
          /// Sits directly under the nested Data class because ClientType lives in the Data
          /// namespace itself, not in a sub-namespace.
          /// </summary>
          internal sealed class ClientTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Data.ClientType>
          {

              public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Data.ClientType value, global::MessagePack.MessagePackSerializerOptions options)
              {
                  // Writes only the numeric value, with no nil and no array wrapper, so in
                  // IdentifyClientMessage the element at index 0 is a plain integer.
                  writer.Write((Int32)value);
              }

              public global::Data.ClientType Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
              {
                  // An integer outside the defined members is cast through unchanged. A
                  // non-integer token makes ReadInt32 throw, which aborts the enclosing
                  // IdentifyClientMessage read.
                  return (global::Data.ClientType)reader.ReadInt32();
              }
          }
      }
  }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 618
#pragma warning restore 612
