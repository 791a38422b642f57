/*
 * Holds one resolved type as a mutable record, where Kind tells which member carries the answer:
 * TargetType, Text, Source, Mode, or a nested element in Parent or value in Child.
 */
namespace Abstractions {
    
    internal class ITypeReference {

        public TypeReferenceKind Kind { get; set; }
        
        public Builders.ITypeReference Source { get; set; }
        
        public System.Type TargetType { get; set; }
        
        public string Text { get; set; }
        
        public Builders.ExtensionResult Mode { get; set; }
        
        public bool IsNullable { get; set; }
        
        public bool IsOptional { get; set; }
        
        public bool IsArray { get; set; }
        
        public bool IsIntersection { get; set; }
        
        public ITypeReference Parent { get; set; }
        
        public ITypeReference Child { get; set; }
    }
}
